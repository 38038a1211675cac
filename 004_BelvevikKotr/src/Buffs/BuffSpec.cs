/*
 * Static definition of one buff: type, what it applies to, situation, value and unit reference. Id
 * and Name are write-only; BuffInfo.FromBuffSpec copies the readable parts.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

namespace Belvevik.Kotr.Buffs
{
    public class BuffSpec
    {
        private int id;
        private string name;

        public int Id { set { id = value; } }

        public BuffTypes Type { get; set;}

        public BuffAppliesTypes AppliesType { get; set;}

        public string Name { set { name = value; } }

        public BuffSituations Situation { get; set;}

        public BuffSpecValue Value { get; set;}

        public BuffUnitTypes BuffUnitType { get; set; }

        public int UnitRefId { get; set; }

        public int UnitRefType { get; set; }
    }
}
