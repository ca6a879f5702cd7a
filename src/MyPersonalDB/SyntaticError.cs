/*
 * Error raised by syntax analysis, optionally carrying an input position.
 */
using System;

public class SyntaticError : AnalysisError {
    public SyntaticError(String msg, int position) : base(msg, position) {
    }
    public SyntaticError(String msg) : base(msg) {
    }
}
