using System.Net.Http;
using Belvevik.Tests.Start;
using UnityEngine;

namespace Belvevik.Tests.AccountJobs
{
    /// <summary>What a player's fingers do beyond a tap (NGUI's camera sends these messages), and the servers' operators' switches.</summary>
    static class Hands
    {
        public static bool Shown(string name) { return GameObject.Find(name) != null; }

        /// <summary>Selects the input of that name, types the text ('\b' deletes a character) and leaves it.</summary>
        public static void Type(string name, string text)
        {
            GameObject input = GameObject.Find(name);
            input.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
            input.SendMessage("OnInput", text, SendMessageOptions.DontRequireReceiver);
            input.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>A press and release on the shown object of that name, as NGUI sends them (OnPress true, false, then OnClick).</summary>
        public static void Press(string name)
        {
            GameObject button = GameObject.Find(name);
            button.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
            button.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
            button.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>POST to one of the stand-in servers' /admin/ paths.</summary>
        public static void Admin(Game game, string pathAndQuery)
        {
            using (HttpClient http = new HttpClient())
                http.PostAsync(game.World.BaseUrl + pathAndQuery, null).Result.EnsureSuccessStatusCode();
        }
    }
}
