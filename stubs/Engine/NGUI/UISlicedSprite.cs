// Stand-in for NGUI's UISlicedSprite (not the real library): a sprite kind of its own in old scenes; all state is UISprite's.
using UnityEngine;

public class UISlicedSprite : UISprite
{
}
