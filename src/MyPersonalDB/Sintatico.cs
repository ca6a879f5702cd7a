/*
 * Table-driven predictive parser. A stack of grammar symbols starts with the end marker under the
 * start symbol, and each step pops one symbol. A terminal must match the current token, while a
 * nonterminal is replaced by the production the parse table picks for the current token. A
 * semantic action number calls the semantic analyser with the last consumed token. Symbol kinds
 * are told apart by numeric ranges from IConstants.
 */
using System.Collections.Generic;

public class Sintatico : IConstants {
    private Token currentToken;
    private Token previousToken;
    private Lexico scanner;
    private Semantico semanticAnalyser;

    /// <summary>
    /// Cleared and reseeded on each Parse call, so one instance can parse many inputs.
    /// </summary>
    Stack<int> stack = new Stack<int>();

    private static bool IsTerminal(int x) {
        return x < IConstants.FIRST_NON_TERMINAL;
    }

    private static bool IsNonTerminal(int x) {
        return x >= IConstants.FIRST_NON_TERMINAL && x < IConstants.FIRST_SEMANTIC_ACTION;
    }

    private static bool IsSemanticAction(int x) {
        return x >= IConstants.FIRST_SEMANTIC_ACTION;
    }

    private bool Step() {
        // A null token means input ended; a $ token is placed just after the last token, e.g. a
        // lexeme of length 4 at 10 gives 14, or 0 when there were no tokens.
        if (this.currentToken == null) {
            int position = 0;
            if (this.previousToken != null) {
                position = this.previousToken.GetPosition() + this.previousToken.GetLexeme().Length;
            }
            this.currentToken = new Token(IConstants.DOLLAR, "$", position);
        }

        int stackTop = this.stack.Pop();
        int currentTokenConstant = this.currentToken.GetId();

        // Epsilon comes from an empty production and consumes no input.
        if (stackTop == IConstants.EPSILON) {
            return false;
        }

        if (IsTerminal(stackTop)) {
            if (stackTop == currentTokenConstant) {
                // $ sits at the bottom of the stack, so an empty stack after a match means $ was
                // matched and the input is accepted.
                if (this.stack.Count == 0) {
                    return true;
                }
                else {
                    this.previousToken = this.currentToken;
                    this.currentToken = this.scanner.NextToken();
                    return false;
                }
            }
            else {
                // The message is chosen by the expected symbol, not by the token found.
                throw new SyntaticError(PARSER_ERROR[stackTop], this.currentToken.GetPosition());
            }
        }

        if (IsNonTerminal(stackTop)) {
            if (PushProduction(stackTop, currentTokenConstant)) {
                return false;
            }
            else {
                throw new SyntaticError(PARSER_ERROR[stackTop], this.currentToken.GetPosition());
            }
        }

        // Action numbers are offsets from FIRST_SEMANTIC_ACTION; the token passed is the one most
        // recently matched, or null before any match.
        this.semanticAnalyser.ExecuteAction(stackTop - IConstants.FIRST_SEMANTIC_ACTION,
                                            this.previousToken);
        return false;
    }

    private bool PushProduction(int topStack, int tokenInput) {
        // Rows are nonterminal offsets and columns are token ids minus one; a negative entry means
        // no production applies.
        int production = PARSER_TABLE[topStack - IConstants.FIRST_NON_TERMINAL,
                                      tokenInput - 1];
        if (production >= 0) {
            int[] right = PRODUCTIONS[production];
            // Pushed right to left so the leftmost symbol is popped first.
            for (int i = right.Length - 1; i >= 0; i--) {
                this.stack.Push(right[i]);
            }
            return true;
        }
        return false;
    }

    public void Parse(Lexico scanner, Semantico semanticAnalyser) {
        this.scanner = scanner;
        this.semanticAnalyser = semanticAnalyser;
        this.stack.Clear();

        this.stack.Push(IConstants.DOLLAR);
        this.stack.Push(IConstants.START_SYMBOL);
        this.currentToken = this.scanner.NextToken();

        while (!this.Step()) ;
    }
}
