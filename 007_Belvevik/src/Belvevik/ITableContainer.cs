/*
 * Table widgets pull their content from an ITableAdapter. GetCount gives the row count, and
 * GetView returns the view of type T for an index, also receiving an oldView of the same type.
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
                    public interface ITableAdapter<T>
                    {
                        int GetCount();
                        T GetView(int index, T oldView);
                    }
                    
                    public interface ITableContainer<T>
                    {
                        void SetAdapter(ITableAdapter<T> adapter);
                        void Refresh();
                    }
                }
            }
        }
    }
}
