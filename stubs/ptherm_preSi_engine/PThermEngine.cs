// Stand-in for ptherm_preSi_engine.dll, the MATLAB Builder NE component whose class PThermEngine 006 PreSiEngine
// creates in its unused pre-silicon code ("Not used yet"); nothing calls a member of it but the constructor.
namespace ptherm_preSi_engine
{
    public class PThermEngine
    {
        public PThermEngine()
        {
        }
    }
}
