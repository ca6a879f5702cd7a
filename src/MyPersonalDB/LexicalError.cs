/*
 * Error raised by lexical analysis, optionally carrying an input position.
 */
using System;

public class LexicalError : AnalysisError {
    public LexicalError(String msg, int position) : base(msg, position) {
    }

    public LexicalError(String msg) : base(msg) {
    }
}
