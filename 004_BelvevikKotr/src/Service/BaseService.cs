using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Service
{
    /// <summary>
    /// The Service offers the main points of access in Kot-R.
    /// It uses Commands to modify Model, and then raises Events 
    /// which tell Views to update the gui.
    /// A Services public functions describe the business 
    /// functions of a service.
    /// 
    /// Services should not be accessed directly, and instead should be called 
    /// from the Controller.  This decouples the Model and Service, allowing
    /// Controller to call multiple Services if necessary to carry out a function.
    /// </summary>
    public abstract class BaseService
    {
        /// <summary>
        /// The field is only set, never read, in this class.
        /// </summary>
        private Belvevik.RoboPuppy.Context _context;

        public BaseService(Belvevik.RoboPuppy.Context context)
        {
            Context = context;
        }
        
        /// <summary>
        /// Write only: subclasses can replace the context but cannot read it back.
        /// </summary>
        protected Belvevik.RoboPuppy.Context Context
        {
            set {
                _context = value;
            }
        }
    }
}
