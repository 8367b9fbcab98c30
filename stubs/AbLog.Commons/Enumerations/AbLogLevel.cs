// Stand-in for the maker's AbLog.Commons library (not available): the logger's levels, lowest first.
namespace AbLog.Commons.Enumerations
{
    public enum AbLogLevel
    {
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }
}
