/*
 * A buff group with a readable id and a uses-left count that can only be written.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
namespace Belvevik.Kotr.Buffs
{
    public class BuffGroup
    {
        private int usesLeft;

        public int Id { get; set;}

        public int UsesLeft { set { usesLeft = value; } }
    
    }
}
