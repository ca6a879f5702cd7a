/*
 * Lists three status values, numbered 0 for Good through 2 for Error.
 */
namespace MyPersonalDB {
    public enum Status {
        Good = 0,
        Working = 1,
        Error = 2,
    }
}
