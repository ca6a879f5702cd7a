/*
 * Token made by the lexer: a numeric id, the matched text and its start position in the input. No
 * setters exist, so values are fixed at construction; ToString prints e.g. "5 ( select ) @ 0".
 */
using System;

public class Token {
    private int id;
    private String lexeme;
    private int position;

    public Token(int id, String lexeme, int position) {
        this.id = id;
        this.lexeme = lexeme;
        this.position = position;
    }

    public int GetId() {
        return this.id;
    }

    public String GetLexeme() {
        return this.lexeme;
    }

    public int GetPosition() {
        return this.position;
    }

    public override String ToString() {
        return this.id + " ( " + this.lexeme + " ) @ " + this.position;
    }
}
