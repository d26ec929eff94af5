/*
 * Swaps a DBEntityMapper's ComponentMapDirective for the life of a scope, usually a using block.
 * The constructor saves the mapper's current directive and installs the new one. Dispose, or the
 * finalizer if Dispose is never called, writes the saved directive back.
 */
namespace GARLAVEX.RetailFramework.DB
{
    /// <summary>
    /// Temporarily switches the execute directive of a DBEntityMapper and restores the saved one.
    /// </summary>
    public class SwitchDirective : System.IDisposable
    {
        DBEntityMapper _mapper;
        ExecuteDirectives _saveDirective;

        protected void RestoreDirective()
        {
            // Clearing _mapper makes the restore happen at most once, so a second Dispose does
            // nothing.
            if (_mapper != null)
            {
                _mapper.ComponentMapDirective = _saveDirective;
                _mapper = null;
            }
        }

        ~SwitchDirective()
        {
            RestoreDirective();
        }

        public void Dispose()
        {
            RestoreDirective();
            System.GC.SuppressFinalize(this);
        }

        public SwitchDirective(DBEntityMapper mapper, ExecuteDirectives ed)
            : this(mapper, ed, true)
        {
        }

        public SwitchDirective(DBEntityMapper mapper, ExecuteDirectives ed, bool fSwitchCondition)
        {
            // When the condition is false or mapper is null, _mapper stays null and disposing has
            // no effect, so callers can write one using block whether or not a switch is wanted.
            if (fSwitchCondition)
            {
                _mapper = mapper;
                if (_mapper != null)
                {
                    _saveDirective = _mapper.ComponentMapDirective;
                    _mapper.ComponentMapDirective = ed;
                }
            }

        }
    }
}
