/*
 * Carries the values one leaderboard row displays. Its defaults are a 560 by 50 row, rank and
 * score 0, name "?" and no sigil or map point, so a row built from it shows placeholders.
 */
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Shared.Utility.Locale;

public class LeaderboardRowData
{
    public int position;
    public int rank;
    public int movement;
    public string userID;
    public string playerName;
    public int level;
    public MapPoint mapPoint;
    public bool canAttack;
    public long score;
    public int width;
    public int height;
    public UIEventListener.VoidDelegate clickCallback;
    public bool playersRow;
    public bool selected;
    public string rowId;
    /// <summary>
    /// When null or empty, Setup uses userID for the level widget instead.
    /// </summary>
    public string sigil;

    public LeaderboardRowData()
    {
         position = 0;
         rank = 0;
         movement = 0;
         userID = string.Empty;
         playerName = "?";
         level = 0;
         mapPoint = null;
         canAttack = false;
         score = 0;
         width = 560;
         height = 50;
         clickCallback = null;
         playersRow = false;
         selected = false;
         rowId = string.Empty;
         sigil = null;
    }
}
