/*
 * Tags a property with a numeric MessagePack member id, at most once per property; the constructor
 * sets nil handling to MemberDefault, which the public setter can change.
 */
using System;

namespace Cymetec.Platform.MessagePack
{
    [AttributeUsage(
        AttributeTargets.Property,
        AllowMultiple = false,Inherited = true)]
    public class MessagePackMemberAttribute : Attribute
    {
        private readonly int id;

        public MessagePackMemberAttribute(int  id)
        {
            this.id = id;
            NilImplication = NilImplication.MemberDefault;
        }

        public int Id
        {
            get { return this.id; }
        }

        public NilImplication NilImplication { get; set; }
    }
}
