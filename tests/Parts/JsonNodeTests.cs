/*
 * A JSON literal is parsed into a JsonNode and read back through the indexer, GetField and the
 * typed fields, then printed and parsed again. Bad text and a non-object root are both expected to
 * throw JsonReaderException.
 */
using Newtonsoft.Json;
using Xunit;

namespace Belvevik.Tests.Parts
{
    // 003's JsonNode, the parser every response goes through.
    public class JsonNodeTests
    {
        [Fact]
        public void ParsesNestedFieldsAndArraysAndPrintsBack()
        {
            var node = new JsonNode("{\"name\":\"Keep\",\"level\":3,\"res\":{\"wood\":1.5,\"ok\":true},\"ids\":[4,5],\"none\":null}");

            Assert.Equal("Keep", node["name"].str);
            Assert.Equal(3, node.GetField("level").i);
            Assert.Equal(1.5, node["res"]["wood"].d);
            Assert.True(node["res"]["ok"].b);
            Assert.Equal(5, node["ids"][1].i);
            Assert.Equal(2, node["ids"].list.Count);
            // The node's list holds the five top-level values.
            Assert.Equal(5, node.list.Count);
            // Keys come back in sorted order, not the order in the text.
            Assert.Equal(new object[] { "ids", "level", "name", "none", "res" }, node.keys.ToArray());
            Assert.True(node.HasField("none"));
            // A field set to null exists but carries no value.
            Assert.False(node.HasFieldValue("none"));
            // A missing key gives null rather than throwing.
            Assert.Null(node["missing"]);
            Assert.Equal(5, new JsonNode(node.print())["ids"][1].i);
        }

        [Fact]
        public void MalformedTextOrANonObjectRootFailsToParse()
        {
            Assert.ThrowsAny<JsonReaderException>(() => new JsonNode("{\"a\":"));
            // Valid JSON with an array root is refused like malformed text.
            Assert.ThrowsAny<JsonReaderException>(() => new JsonNode("[1,2]"));
        }
    }
}
