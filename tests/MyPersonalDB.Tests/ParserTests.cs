/*
 * Checks the scanner and parser directly: the token ids and lexemes produced for one statement,
 * the position that lexical and syntactic errors report, and that blank input parses without
 * error.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace MyPersonalDB.Tests {
    public class ParserTests {
        [Fact]
        public void ScansEveryKindOfToken() {
            // A mixed-case keyword, a dotted name, two-character operators and a quoted string
            // holding a space cover each token kind. The expected list shows that a keyword keeps
            // its original case as its lexeme.
            Lexico lexico = new Lexico("sElEct p.name,age FROM t WHERE age>=18 && name!='a b' || id<>3;");
            List<string> tokens = new List<string>();
            // NextToken returns null at the end of the input, which ends the loop.
            for (Token t = lexico.NextToken(); t != null; t = lexico.NextToken()) {
                tokens.Add(t.GetId() + " " + t.GetLexeme());
            }
            Assert.Equal(new[] {
                IConstants.t_select + " sElEct", IConstants.t_id + " p", IConstants.t_TOKEN_9 + " .", IConstants.t_id + " name",
                IConstants.t_TOKEN_6 + " ,", IConstants.t_id + " age", IConstants.t_from + " FROM", IConstants.t_id + " t",
                IConstants.t_where + " WHERE", IConstants.t_id + " age", IConstants.t_TOKEN_16 + " >=", IConstants.t_num + " 18",
                IConstants.t_TOKEN_17 + " &&", IConstants.t_id + " name", IConstants.t_TOKEN_11 + " !=", IConstants.t_str + " 'a b'",
                IConstants.t_TOKEN_18 + " ||", IConstants.t_id + " id", IConstants.t_TOKEN_12 + " <>", IConstants.t_num + " 3",
                IConstants.t_TOKEN_5 + " ;" }, tokens);
        }

        /// <summary>
        /// Positions are zero-based character offsets. '#' is at 7, the missing table name fails at
        /// WHERE at 17, and an unclosed string is reported at its opening quote, 32.
        /// </summary>
        [Theory]
        [InlineData("SELECT # FROM t", typeof(LexicalError), 7)]
        [InlineData("SELECT name FROM WHERE", typeof(SyntaticError), 17)]
        [InlineData("SELECT name FROM t WHERE name = 'abc", typeof(LexicalError), 32)]
        public void ErrorsTellTheirPosition(string text, Type error, int position) {
            // Assert.Throws with a Type returns an Exception, so it is cast to AnalysisError to
            // read its position.
            AnalysisError e = (AnalysisError)Assert.Throws(error, () => new Sintatico().Parse(new Lexico(text), new Semantico()));
            Assert.Equal(position, e.GetPosition());
        }

        [Fact]
        public void EmptyTextDoesNothing() {
            // The input is only whitespace; the test passes if Parse returns without throwing.
            new Sintatico().Parse(new Lexico(" \n"), new Semantico());
        }
    }
}
