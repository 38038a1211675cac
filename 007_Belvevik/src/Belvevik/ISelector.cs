/*
 * Selector widget contract: items arrive as an ordered name-to-state map, a single item changes
 * state by index, and a selection is reported by index through OnSelectItem.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belvevik
{
    namespace Shared
    {
        namespace UI
        {
            namespace Widget
            {
                namespace API
                {
                    /// <summary>
                    /// Buildable is value 0 and so the default state.
                    /// </summary>
                    public enum SelectorState
                    {
                        Buildable,
                        AlreadyBuilt,
                        Building,
                        Locked
                    }

                    public delegate void OnSelectItem(int index);

                    public interface ISelector
                    {
                        void SetItems(OrderedDictionary<string, SelectorState> items);

                        void ChangeState(int index, SelectorState state);

                        void SetOnSelectItemCallback(OnSelectItem callback);
                    }
                }
            }
        }
    }
}
