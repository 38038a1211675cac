/*
 * Names one animation clip and its frame names, in order. In the JSON, frames is a required array
 * of objects, each with a name field.
 */
using Belvevik.Shared.Utility;

public class ClipConfig
{

    public ClipConfig(string name, string[] frames)
    {
        Name = name;
        Frames = frames;
    }

    public string Name { get; protected set; }

    public string[] Frames { get; protected set; }

    public static ClipConfig FromJson(JsonNode json)
    {
        string name = json.GetField("name").str;
        Utilities.Assert(json.HasField("frames"));
        string[] frames;
        frames = new string[json.GetField("frames").list.Count];
        int i = 0;
        // Frame order follows the array order.
        foreach (JsonNode frame in json.GetField("frames").list)
        {
            frames[i] = frame.GetField("name").str;
            i++;
        }
        return new ClipConfig(name, frames);

    }
}
