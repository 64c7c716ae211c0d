/*
 * Holds shared app values; the IAppState interface exposes only AppVersion, while UserFullName
 * exists only on the concrete class.
 */
namespace Dradarel
{
    public interface IAppState
    {
        string AppVersion{get;set;}
    }
    public class AppState:IAppState
    {    
        public string AppVersion{get;set;}

        public string UserFullName{get;set;}
    }
}
