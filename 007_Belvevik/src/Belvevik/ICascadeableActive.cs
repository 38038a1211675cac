using UnityEngine;

namespace Belvevik
{
    namespace Kotr
    {
        namespace View
        {
            namespace DigitWidgets
            {
                namespace API
                {
                    /// <summary>
                    /// Lets widget active state propagate through a chain of parent containers.
                    /// </summary>
                    public interface ICascadeableActive
                    {
                        // Gets or sets the parent container used to propagate ActiveState changes
                        ICascadeableActive ParentContainer { get; set; }

                        // Applies a change to this widgets ActiveState
                        void CascadeActiveState();

                        // Restores this widgets ActiveState up the heirarchy
                        void RestoreActiveState();
                    }
                }
            }
        }
    }
}
