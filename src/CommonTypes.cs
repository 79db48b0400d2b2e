/// <summary>
/// Enumerations for loop modes and five ordering comparison kinds.
/// </summary>
public enum CGLoopType {
    RESTART = 0,
    PING_PONG = 1,
    INCREMENTAL = 2,
}

public enum CompareType {
    LESS_THAN = 0,
    LESS_THAN_OR_EQUAL = 1,
    EQUAL = 2,
    GREATER_THAN = 3,
    GREATER_THAN_OR_EQUAL = 4,
}
