/*
 * Declares a contract exposing a read-only database connection string.
 */
namespace CyvaRia {
    public interface IConnParam {
        string ConnectionString { get; }
    }
}
