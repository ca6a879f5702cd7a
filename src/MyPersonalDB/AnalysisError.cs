/*
 * Exception for analysis failures that carries an optional position along with its message.
 */
using System;

public class AnalysisError : Exception {
    private int position;

    public AnalysisError(String msg, int position) : base(msg) {
        this.position = position;
    }

    public AnalysisError(String msg) : base(msg) {
        this.position = -1;
    }

    /// <summary>
    /// Returns -1 when the message-only constructor was used.
    /// </summary>
    public int GetPosition() {
        return this.position;
    }
}
