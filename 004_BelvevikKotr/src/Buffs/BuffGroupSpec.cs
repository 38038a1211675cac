/*
 * Static buff group definition; BuffStaticModels uses its Id and BuffIds to resolve member specs.
 * Type and Name can be set but not read back.
 */
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

namespace Belvevik.Kotr.Buffs
{
    public class BuffGroupSpec
    {
        private int type;
        private string name;

        public int Id { get; set; }

        public int Type { set { type = value; } }

        public string Name { set { name = value; } }

        public List<int> BuffIds { get; set; }

    }
}
