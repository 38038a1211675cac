/*
 * Upgrade level grid contract. Init takes a level count and a string id, GetId returns a string
 * id, and UpdateProgress takes a float progress with an optional flag, false by default, for a
 * next level in progress.
 */
using UnityEngine;

namespace Belvevik
{
    namespace Kotr
    {
        namespace View
        {
            namespace Shared
            {
                namespace UI
                {
                    namespace Widgets
                    {
                        namespace API
                        {
                            public interface IUpgradeLevelGrid
                            {
                                void Init(int upgradeLevelCount, string id);

                                void UpdateProgress(float progress, bool nextLevelInProgress = false);

                                string GetId();
                            }
                        }
                    }
                }
            }
        }
    }
}
