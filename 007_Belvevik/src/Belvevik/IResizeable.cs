/*
 * Resizable widget contract. Expand takes a target Vector3 scale while Contract takes none, so any
 * scale it returns to is held by the implementation.
 */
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
                    public interface IResizeable
                    {
                        void Expand(Vector3 targetScale);

                        void Contract();
                    }
                }
            }
        }
    }
}
