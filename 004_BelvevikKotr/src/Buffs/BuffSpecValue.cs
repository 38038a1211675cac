/*
 * A buff's value type and float modifier, which BuffInfo flattens into its own fields.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
namespace Belvevik.Kotr.Buffs
{
    public class BuffSpecValue
    {
        public BuffValueTypes Type { get; set; }

        public float Mod { get; set; }
    }
}
