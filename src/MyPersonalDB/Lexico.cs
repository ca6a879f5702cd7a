/*
 * Turns an input string into tokens using a table-driven state machine whose tables come from
 * IConstants. NextToken steps through states with NextState and remembers the last accepting state
 * and its position, so it returns the longest match; it silently skips tokens whose id is 0.
 * LookupToken then swaps the basic token id for a special-case id when the uppercased lexeme
 * matches one. SetInput resets the position, so one instance can rescan a new string from its
 * start.
 */
using System;

public class Lexico : IConstants {
    private int position;
    private String input;

    public Lexico() {
        SetInput("");
    }

    public Lexico(String input) {
        SetInput(input);
    }

    public void SetInput(String input) {
        this.input = input;
        SetPosition(0);
    }

    public void SetPosition(int pos) {
        this.position = pos;
    }

    /// <summary>
    /// Returns null once the input is used up; otherwise returns a token and leaves position just
    /// after its lexeme.
    /// </summary>
    public Token NextToken() {
        if (!HasInput()) {
            return null;
        }

        int startPosition = this.position;
        int currentState = 0;
        int lastState = 0;

        // -1 means no accepting state has been reached yet in this scan.
        int stateAccept = -1;

        int acceptPosition = -1;

        while (HasInput()) {
            lastState = currentState;
            currentState = NextState(((char) NextChar()), currentState);

            // The character that failed has already been consumed by NextChar, which is why
            // position is rewound to acceptPosition below.
            if (currentState < 0) {
                break;
            }

            if (TokenForState(currentState) >= 0) {
                stateAccept = currentState;
                acceptPosition = this.position;
            }
        }

        // Fails when nothing was accepted, or when the scan ended past the last accept and the
        // state before the final step is marked -2; the error points at the token's start.
        if (stateAccept < 0 || (stateAccept != currentState
                            && TokenForState(lastState) == -2)) {
            throw new LexicalError(SCANNER_ERROR[lastState], startPosition);
        }

        this.position = acceptPosition;

        int token = TokenForState(stateAccept);

        // Id 0 marks input to skip; scanning restarts just after it and may end in null.
        if (token == 0) {
            return NextToken();
        }

        String lexeme = this.input.Substring(startPosition, acceptPosition - startPosition);

        token = LookupToken(token, lexeme);

        return new Token(token, lexeme, startPosition);
    }

    /// <summary>
    /// Binary search over the rows of SCANNER_TABLE that belong to state, which must be sorted by
    /// character; -1 means no transition.
    /// </summary>
    private int NextState(char c, int state) {
        int left = SCANNER_TABLE_INDEXES[state];
        int right = SCANNER_TABLE_INDEXES[state + 1] - 1;

        while (left <= right) {
            int middle = (left + right) / 2;

            if (SCANNER_TABLE[middle, 0] == c) {
                return SCANNER_TABLE[middle, 1];
            }
            else {
                if (SCANNER_TABLE[middle, 0] < c) {
                    left = middle + 1;
                }
                else {
                    right = middle - 1;
                }
            }
        }
        return -1;
    }

    private int TokenForState(int state) {
        if (state < 0 || state >= TOKEN_STATE.Length) {
            return -1;
        }
        return TOKEN_STATE[state];
    }

    /// <summary>
    /// Searches only the keys listed for basic, which must be sorted in the order CompareTo uses;
    /// uppercasing makes the match case-insensitive, and a miss keeps basic.
    /// </summary>
    public int LookupToken(int basic, String key) {
        int left = SPECIAL_CASES_INDEXES[basic];
        int right = SPECIAL_CASES_INDEXES[basic + 1] - 1;

        key = key.ToUpper();

        while (left <= right) {
            int middle = (left + right) / 2;

            int comparison = SPECIAL_CASES_KEYS[middle].CompareTo(key);

            if (comparison == 0) {
                return SPECIAL_CASES_VALUES[middle];
            }

            if (comparison < 0) {
                left = middle + 1;
            }
            else {
                right = middle - 1;
            }
        }
        return basic;

    }

    private bool HasInput() {
        return this.position < this.input.Length;
    }

    private int NextChar() {
        if (HasInput()) {
            return this.input[this.position++];
        }
        return -1;
    }
}
