/*
 * Enums and a frame struct for a sprite animation player: play and stop commands, four loop modes,
 * and a frame holding its UV rectangle. SAPLT_ONCE, value 0, is the default loop mode.
 */
using UnityEngine;

namespace Belvevik
{
    namespace Shared
    {
        namespace Animations
        {
            public enum SpriteAnimPlayerCommandTypes
            {
                SAPCT_PLAY = 0,
                SAPCT_STOP,
            };

            public struct RuntimeFrame
            {
                public Rect uvBounds;
            };

            public enum SpriteAnimPlayerLoopType
            {
                SAPLT_ONCE,
                SAPLT_LOOP,
                SAPLT_PINGPONG,
                SAPLT_PINGPONGLOOP,
            };
        }
    }
}
