/*
 * Lists three Firebird server kinds with fixed int values 0, 1 and 2.
 */
namespace RenleLix.NORSARIX.Extensions.Firebird
{
    public enum FirebirdServerType : int
    {
        Remote = 0, Embedded = 1, Context = 2
    }
}
