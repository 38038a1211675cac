/*
 * Pairs a fixed JSON key with a mutable string value that the message classes serialize.
 */
namespace Belvevik.Gripeclient.Model
{
    public class StringField
    {
        public string Key { get; protected set; }
        public string Value { get; set; }

        public StringField(string key, string value)
        {
            Key = key;
            Value = value;            
        }
    }
}
