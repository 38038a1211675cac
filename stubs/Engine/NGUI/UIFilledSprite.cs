// Stand-in for NGUI's UIFilledSprite (not the real library): a sprite kind of its own in old scenes; all state is UISprite's.
using UnityEngine;

public class UIFilledSprite : UISprite
{
}
