/*
 * Builds and runs database queries from numbered semantic actions that the parser triggers through
 * ExecuteAction while it recognizes a statement. Tokens saved by action12 go into the tokens queue
 * and literals into the values queue, and later actions take them out first-in first-out to fill
 * the query that one of the query-kind actions created. action1 resets that state at the start of
 * a statement. WHERE comparisons are built up into a left-nested tree in condition, and each
 * column definition is built in tempField until action40 adds it to the table. action11 runs the
 * query, reports its status to the main window and opens a result grid for a select.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyPersonalDB;
using MyPersonalDB.sql;

public class Semantico : IConstants {
    private Query query;
    private Queue<Token> tokens;
    private Queue<Value> values;
    private ConditionItem condition;
    private Condition tempCondition;
    private Field tempField;
    private LogicalOperation logicalOp;
    private String queryString;

    public Semantico() {
        queryString = null;
    }

    /// <summary>
    /// An action number with no case does nothing; each action gets the token just read, though
    /// many ignore it.
    /// </summary>
    public void ExecuteAction(int action, Token token) {
        switch (action) {
            case 1:
                action1(token);
                break;
            case 2:
                action2(token);
                break;
            case 3:
                action3(token);
                break;
            case 4:
                action4(token);
                break;
            case 5:
                action5(token);
                break;
            case 6:
                action6(token);
                break;
            case 7:
                action7(token);
                break;
            case 8:
                action8(token);
                break;
            case 9:
                action9(token);
                break;
            case 10:
                action10(token);
                break;
            case 11:
                action11(token);
                break;
            case 12:
                action12(token);
                break;
            case 13:
                action13(token);
                break;
            case 14:
                action14(token);
                break;
            case 15:
                action15(token);
                break;
            case 16:
                action16(token);
                break;
            case 17:
                action17(token);
                break;
            case 18:
                action18(token);
                break;
            case 19:
                action19(token);
                break;
            case 20:
                action20(token);
                break;
            case 21:
                action21(token);
                break;
            case 22:
                action22(token);
                break;
            case 23:
                action23(token);
                break;
            case 24:
                action24(token);
                break;
            case 25:
                action25(token);
                break;
            case 26:
                action26(token);
                break;
            case 27:
                action27(token);
                break;
            case 28:
                action28(token);
                break;
            case 29:
                action29(token);
                break;
            case 30:
                action30(token);
                break;
            case 31:
                action31(token);
                break;
            case 32:
                action32(token);
                break;
            case 33:
                action33(token);
                break;
            case 34:
                action34(token);
                break;
            case 35:
                action35(token);
                break;
            case 36:
                action36(token);
                break;
            case 37:
                action37(token);
                break;
            case 38:
                action38(token);
                break;
            case 39:
                action39(token);
                break;
            case 40:
                action40(token);
                break;
            case 41:
                action41(token);
                break;
            case 42:
                action42(token);
                break;
            case 43:
                action43(token);
                break;
            case 44:
                action44(token);
                break;
        }
    }

    /// <summary>
    /// The text is only passed to the result window that action11 opens for a select.
    /// </summary>
    public void SetQuery(String text) {
        this.queryString = text;
    }

    /// <summary>
    /// Starts a statement with empty queues and no query or condition; tempCondition, tempField and
    /// logicalOp keep their old values.
    /// </summary>
    private void action1(Token token) {
        tokens = new Queue<Token>();
        values = new Queue<Value>();
        condition = null;
        query = null;
    }

    private void action2(Token token) {
        query = new InsertQuery();
    }

    private void action3(Token token) {
        query = new SelectQuery();
    }

    private void action4(Token token) {

    }

    private void action5(Token token) {
        query = new DropTableQuery();
    }

    private void action6(Token token) {
    }

    private void action7(Token token) {
        query = new SetQuery();
    }

    private void action8(Token token) {
        query = new CreateDatabaseQuery();
    }

    private void action9(Token token) {
        query = new CreateTableQuery();
    }

    private void action10(Token token) {
    }

    /// <summary>
    /// These query kinds need only one name, taken from the oldest queued token; other kinds were
    /// completed by earlier actions and leave the queue alone. Dequeue throws if nothing was
    /// queued.
    /// </summary>
    private void action11(Token token) {
        Token t;

        switch (query.Type) {
            case QueryType.CreateDatabase:
                ((CreateDatabaseQuery)query).SetDatabase(new Database(this.tokens.Dequeue().GetLexeme()));
                break;
            case QueryType.DropDatabase:
                ((DropDatabaseQuery)query).SetDatabase(tokens.Dequeue().GetLexeme());
                break;
            case QueryType.DropTable:
                t = tokens.Dequeue();
                ((DropTableQuery)query).SetTable(t.GetLexeme());
                break;
            case QueryType.Truncate:
                ((TruncateQuery)query).SetTable(tokens.Dequeue().GetLexeme());
                break;
            case QueryType.Set:
                t = tokens.Dequeue();
                ((SetQuery)query).SetDatabase(t.GetLexeme());
                break;
        }

        // The status is set before the error check so failures are reported too; a failed result
        // then becomes a SemanticError at this token's position.
        QueryResult result = query.Run();
        MainWindow.instance.SetStatus(result.Error ? Status.Error : Status.Good, result.Message);
        if (result.Error) {
            throw new SemanticError(result.Message, token.GetPosition());
        }

        // Only select results open a window; other queries report through the status alone.
        if(query.Type == QueryType.Select) {
            DGVResult r = new DGVResult(result);
            r.setText(queryString);
            r.Show();
        }
    }

    /// <summary>
    /// Saves the token for a later action, which dequeues it in the order it was read.
    /// </summary>
    private void action12(Token token) {
        this.tokens.Enqueue(token);
    }

    /// <summary>
    /// The table name must be the first queued token, ahead of any column names.
    /// </summary>
    private void action13(Token token) {
        ((InsertQuery)query).SetTable(this.tokens.Dequeue().GetLexeme());
    }

    /// <summary>
    /// Drains every queued token as a column name, keeping their order; an empty queue adds no
    /// fields.
    /// </summary>
    private void action14(Token token) {
        String f;
        InsertQuery iq = (InsertQuery)this.query;
        while (tokens.Count > 0) {
            f = tokens.Dequeue().GetLexeme();
            iq.AddField(f);
        }
    }

    /// <summary>
    /// Int32.Parse throws for numbers beyond the int range, e.g. 2147483648.
    /// </summary>
    private void action15(Token token) {
        values.Enqueue(new ValueInt(Int32.Parse(token.GetLexeme())));
    }

    /// <summary>
    /// The lexeme is stored unchanged, unlike action37, which removes its first and last
    /// characters.
    /// </summary>
    private void action16(Token token) {
        values.Enqueue(new ValueString(token.GetLexeme()));
    }

    private void action17(Token token) {
        values.Enqueue(new ValueNull());
    }

    /// <summary>
    /// Drains all queued values into the insert in the order they were read.
    /// </summary>
    private void action18(Token token) {
        Value v;
        InsertQuery iq = (InsertQuery)this.query;

        while (values.Count > 0) {
            v = values.Dequeue();
            iq.AddValue(v);
        }
    }

    /// <summary>
    /// One queued token is a bare column; two are read as table then column, e.g. t and id give
    /// FieldDesc("id", "t"); any other count throws.
    /// </summary>
    private void action19(Token token) {
        SelectQuery sq = (SelectQuery)query;
        FieldDesc f;
        String table, name;
        switch (this.tokens.Count) {
            case 1:
                name = this.tokens.Dequeue().GetLexeme();
                f = new FieldDesc(name);
                break;
            case 2:
                table = this.tokens.Dequeue().GetLexeme();
                name = this.tokens.Dequeue().GetLexeme();
                f = new FieldDesc(name, table);
                break;
            default:
                throw new ArgumentException("Número de tokens incompatível.");
        }
        sq.AddField(f);
    }

    /// <summary>
    /// Two tokens are name then mask, e.g. users and u give a table named users with Mask u; other
    /// counts throw.
    /// </summary>
    private void action20(Token token) {
        SelectQuery sq = (SelectQuery)query;
        TableDesc t;
        String name, mask;
        switch (this.tokens.Count) {
            case 1:
                name = this.tokens.Dequeue().GetLexeme();
                t = new TableDesc(name);
                break;
            case 2:
                name = this.tokens.Dequeue().GetLexeme();
                mask = this.tokens.Dequeue().GetLexeme();
                t = new TableDesc(name);
                t.Mask = mask;
                break;
            default:
                throw new ArgumentException("Número de tokens incompatível.");
        }
        sq.AddTable(t);
    }

    private void action21(Token token) {
    }

    private void action22(Token token) {
    }

    private void action23(Token token) {
    }

    /// <summary>
    /// Starts a comparison whose left side is a field read from the queue as in action19, with the
    /// operator taken from this token. Matching ignores case, so "IS" maps to Equal and "NOT" to
    /// Different; an unlisted lexeme leaves Op at its default.
    /// </summary>
    private void action24(Token token) {
        tempCondition = new Condition();
        FieldDesc f;
        String table, name;
        switch (this.tokens.Count) {
            case 1:
                name = this.tokens.Dequeue().GetLexeme();
                f = new FieldDesc(name);
                break;
            case 2:
                table = this.tokens.Dequeue().GetLexeme();
                name = this.tokens.Dequeue().GetLexeme();
                f = new FieldDesc(name, table);
                break;
            default:
                throw new ArgumentException("Número de tokens incompatível.");
        }
        this.tempCondition.Val1 = new ValueField(f);

        String opToken = token.GetLexeme();
        switch (opToken.ToLower()) {
            case "=":
            case "is":
                this.tempCondition.Op = Operation.Equal;
                break;
            case "!=":
            case "<>":
            case "not":
                this.tempCondition.Op = Operation.Different;
                break;
            case "<":
                this.tempCondition.Op = Operation.LowerThan;
                break;
            case ">":
                this.tempCondition.Op = Operation.GreaterThan;
                break;
            case "<=":
                this.tempCondition.Op = Operation.LowerEqual;
                break;
            case ">=":
                this.tempCondition.Op = Operation.GreaterEqual;
                break;
        }
    }

    /// <summary>
    /// Same reading as action24, but the table is set via the Table property; the field becomes the
    /// comparison's right side.
    /// </summary>
    private void action25(Token token) {
        FieldDesc f;
        String table, name;
        switch (this.tokens.Count) {
            case 1:
                name = this.tokens.Dequeue().GetLexeme();
                f = new FieldDesc(name);
                break;
            case 2:
                table = this.tokens.Dequeue().GetLexeme();
                name = this.tokens.Dequeue().GetLexeme();
                f = new FieldDesc(name);
                f.Table = table;
                break;
            default:
                throw new ArgumentException("Número de tokens incompatível.");
        }
        this.tempCondition.Val2 = new ValueField(f);
        pos25e26();
    }

    /// <summary>
    /// The right side is the oldest queued literal; Dequeue throws if none was queued.
    /// </summary>
    private void action26(Token token) {
        this.tempCondition.Val2 = this.values.Dequeue();
        pos25e26();
    }

    /// <summary>
    /// The first comparison becomes the whole condition; each later one wraps the current tree as
    /// its left operand. So a=1 AND b=2 OR c=3 becomes ((a=1 AND b=2) OR c=3), grouped strictly
    /// left to right with no precedence.
    /// </summary>
    private void pos25e26() {
        if (this.condition == null) {
            this.condition = tempCondition;
        }
        else {
            LogicalCondition c = new LogicalCondition();
            c.Val1 = this.condition;
            c.Val2 = this.tempCondition;
            c.Op = this.logicalOp;
            this.condition = c;
        }
    }

    /// <summary>
    /// Stores the connective used when the next comparison is joined in pos25e26; any other lexeme
    /// keeps the previous value.
    /// </summary>
    private void action27(Token token) {
        String s = token.GetLexeme();
        switch (s.ToUpper()) {
            case "&&":
            case "AND":
                this.logicalOp = LogicalOperation.And;
                break;
            case "||":
            case "OR":
                this.logicalOp = LogicalOperation.Or;
                break;
        }
    }

    /// <summary>
    /// The next queued token becomes the Mask of the select field added most recently.
    /// </summary>
    private void action28(Token token) {
        SelectQuery sq = (SelectQuery)this.query;
        sq.GetLastField().Mask = this.tokens.Dequeue().GetLexeme();
    }

    /// <summary>
    /// Without a WHERE the condition stays null and SetCondition is not called.
    /// </summary>
    private void action29(Token token) {
        if (this.condition != null) {
            ((SelectQuery)this.query).SetCondition(condition);
        }
    }

    /// <summary>
    /// Begins a column named by the next queued token; the type, size, null, default and key
    /// actions that follow all change this tempField.
    /// </summary>
    private void action30(Token token) {
        tempField = new Field(tokens.Dequeue().GetLexeme());
    }

    /// <summary>
    /// Int columns get a fixed size of 4, which action34 then leaves unchanged.
    /// </summary>
    private void action31(Token token) {
        this.tempField.SetType(FieldType.Int);
        this.tempField.SetSize(4);
    }

    private void action32(Token token) {
        this.tempField.SetType(FieldType.Varchar);
    }

    private void action33(Token token) {
        this.tempField.SetType(FieldType.Char);
    }

    /// <summary>
    /// GetType here returns the field's FieldType; only non-int columns take the size from the
    /// lexeme.
    /// </summary>
    private void action34(Token token) {
        if (this.tempField.GetType() != FieldType.Int)
            this.tempField.SetSize(int.Parse(token.GetLexeme()));
    }

    private void action35(Token token) {
        this.tempField.SetAcceptsNull(true);
    }

    private void action36(Token token) {
        this.tempField.SetAcceptsNull(false);
    }

    /// <summary>
    /// A null token gives a null default for any type. For text types the first and last characters
    /// are cut off, e.g. 'abc' becomes abc, and the rest must fit the size already set, so action34
    /// has to run first.
    /// </summary>
    private void action37(Token token) {

        if(token.GetId() == t_null) {
            tempField.SetDefaultValue(new ValueNull());
            return;
        }

        switch (this.tempField.GetType()) {
            case FieldType.Int:
                int temp = int.Parse(token.GetLexeme());
                this.tempField.SetDefaultValue(new ValueInt(temp));
                break;
            case FieldType.Varchar:
            case FieldType.Char:
                String tempStr = token.GetLexeme();
                tempStr = tempStr.Substring(1, tempStr.Length - 2);

                if (tempStr.Length <= this.tempField.GetSize()) {
                    this.tempField.SetDefaultValue(new ValueString(tempStr));
                } else {
                    throw new ArgumentException("Valor padrão é maior do que o aceito pelo campo.");
                }
                break;
        }
    }

    /// <summary>
    /// Marks the column being defined as an inline primary key.
    /// </summary>
    private void action38(Token token) {
        this.tempField.SetIndex(new Index(this.tempField, IndexType.Primary));
    }

    /// <summary>
    /// A table-level primary key: GetField looks the name up in the table, so the column must
    /// already have been added by action40.
    /// </summary>
    private void action39(Token token) {
        CreateTableQuery ctq = (CreateTableQuery)query;
        String name = this.tokens.Dequeue().GetLexeme();
        Field f = ctq.GetTable().GetField(name);
        f.SetIndex(new Index(f, IndexType.Primary));
    }

    /// <summary>
    /// Hands the finished column to the query and clears tempField; the next column must start
    /// again with action30.
    /// </summary>
    private void action40(Token token) {
        ((CreateTableQuery)this.query).AddField(this.tempField);
        this.tempField = null;
    }

    /// <summary>
    /// Creates the table, with null as the first argument, from the next queued name; it must run
    /// before action39, which reads the table back through GetTable.
    /// </summary>
    private void action41(Token token) {
        CreateTableQuery ctq = (CreateTableQuery)query;
        Table t = new Table(null, tokens.Dequeue().GetLexeme());
        ctq.SetTable(t);
    }

    private void action42(Token token) {
    }

    /// <summary>
    /// Selects a drop-database query; its name is filled in by action11.
    /// </summary>
    private void action43(Token token) {
        query = new DropDatabaseQuery();
    }

    /// <summary>
    /// Selects a truncate query; its table is filled in by action11.
    /// </summary>
    private void action44(Token token) {
        query = new TruncateQuery();
    }
}
