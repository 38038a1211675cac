/*
 * Declares a selection handler that receives the selected Unity GameObject.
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

                    public delegate void SelectionHandler(GameObject selection);

                }
            }
        }
    }
}
