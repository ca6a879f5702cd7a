/*
 * Main window of a WPF front end that runs query text through a lexer, a parser and a semantic
 * analyser, then rebuilds a tree of stored databases. Clicking run gives the input box text to
 * both the lexer and the semantic analyser; the parser then pulls tokens and triggers semantic
 * actions. Analysis errors appear in the status bar with their positions. The tree is read from a
 * data folder next to the executable: each subfolder is a database and each .desc JSON file
 * describes one table's key counter, row count and fields.
 */
using MyPersonalDB.sql;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace MyPersonalDB {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window {

        /// <summary>
        /// Set in the constructor to the most recently created window, giving static access to it.
        /// </summary>
        public static MainWindow instance;
        private Lexico lexico;
        private Sintatico sintatico;
        private Semantico semantico;

        public MainWindow() {
            this.InitializeComponent();
            this.inputBox.Focus();
            instance = this;
            lexico = new Lexico();
            sintatico = new Sintatico();
            semantico = new Semantico();
            LoadTreeView();
        }

        private void LoadTreeView() {
            // Cleared first so the reload after each run does not duplicate entries.
            treeView.Items.Clear();
            DirectoryInfo di = new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"));
            // Create does nothing if the folder exists, so on first start GetDirectories finds an
            // empty folder instead of failing.
            di.Create();
            foreach (DirectoryInfo dir in di.GetDirectories()) {
                TreeViewItem db = new TreeViewItem() { Name = dir.Name, Header = dir.Name };
                // Only .desc files count as tables; the table name is the file name without
                // extension, e.g. clientes.desc shows as clientes.
                foreach (FileInfo file in dir.GetFiles("*.desc")) {
                    using (StreamReader sr = new StreamReader(file.OpenRead())) {
                        // A malformed .desc file throws here; during runClick that lands in the
                        // general catch and shows in the status bar.
                        TableJsonPattern jtable = JsonConvert.DeserializeObject<TableJsonPattern>(sr.ReadToEnd());
                        String name = Path.GetFileNameWithoutExtension(file.Name);
                        TreeViewItem table = new TreeViewItem() { Name = name, Header = name };
                        table.Items.Add("lastKey: " + jtable.lastKey);
                        table.Items.Add("rowsCount: " + jtable.rowsCount);
                        TreeViewItem fields = new TreeViewItem() { Name = "fields", Header = "fields" };
                        foreach (JsonField jfield in jtable.fields) {
                            TreeViewItem field = new TreeViewItem() { Name = jfield.name, Header = jfield.name };
                            field.Items.Add("ID: " + jfield.id);
                            field.Items.Add("hasIndex: " + jfield.hasIndex.ToString());
                            field.Items.Add("type: " + jfield.type);
                            fields.Items.Add(field);
                        }
                        table.Items.Add(fields);
                        db.Items.Add(table);
                    }
                }
                treeView.Items.Add(db);
            }
        }

        public void SetStatus(Status st, String text) {
            // The icon is picked from window resources by key; a status outside these three cases
            // keeps the old icon but still updates the label.
            switch (st) {
                case Status.Good:
                    statusIcon.Source = ((Image)window.FindResource("statusImageOk")).Source;
                    break;
                case Status.Working:
                    statusIcon.Source = ((Image)window.FindResource("statusImageLoading")).Source;
                    break;
                case Status.Error:
                    statusIcon.Source = ((Image)window.FindResource("statusImageError")).Source;
                    break;
            }
            statusLabel.Content = text;
        }

        private void runClick(object sender, RoutedEventArgs e) {
            System.Diagnostics.Stopwatch sw;
            try {
                sw = System.Diagnostics.Stopwatch.StartNew();
                this.SetStatus(Status.Working, "Analizando");
                this.SetStatus(Status.Working, "Resultado");
                // Both analysers must receive the text before Parse, which pulls tokens from the
                // lexer and passes semantic actions to the semantic analyser.
                lexico.SetInput(this.inputBox.Text);
                semantico.SetQuery(this.inputBox.Text);
                this.sintatico.Parse(this.lexico, this.semantico);
                // Reloaded after a successful run because the statement may have changed the
                // stored databases or tables.
                LoadTreeView();
                sw.Stop();
                // The elapsed time covers both the analysis and the tree reload.
                this.SetStatus(Status.Good, "Tempo de execucao: " + sw.ElapsedMilliseconds + "ms");
            }
            catch (LexicalError lex) {
                SetStatus(Status.Error, lex.Message + " na pos " + lex.GetPosition());
            }
            catch (SyntaticError synt) {
                SetStatus(Status.Error, synt.Message + " na pos " + synt.GetPosition());
            }
            catch (SemanticError sem) {
                SetStatus(Status.Error, sem.Message + " na pos " + sem.GetPosition());
            }
            catch (Exception err) {
                SetStatus(Status.Error, err.Message);
                // The stack trace goes only to the console; the user sees just the message.
                Console.WriteLine(err.StackTrace);
            }
        }

        private void open_Click(object sender, RoutedEventArgs e) {
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Title = "Select a File";
            // ShowDialog returns a nullable bool, so a cancelled or closed dialog leaves the input
            // unchanged.
            if (ofd.ShowDialog() == true) {
                using (StreamReader sr = new StreamReader(ofd.FileName)) {
                    String text = sr.ReadToEnd();
                    // The file contents replace the whole input box text.
                    inputBox.Text = text;
                }
            }
        }
    }
}
