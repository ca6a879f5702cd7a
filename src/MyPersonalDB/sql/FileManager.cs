/*
 * Stores one database as a directory of files and answers queries from them. Each table has a JSON
 * ".desc" descriptor and numbered ".NNNN.data" files of appended binary records. Each indexed
 * field also has a ".index" file of fixed-size entries kept sorted by key; an entry is the key
 * padded to the field size, followed by a 4-byte record position. The static DB property holds the
 * current database, and CreateDatabase or LoadDatabase must set it before any other method runs.
 * AddRecord appends a record and inserts each indexed value into its index; GetKeysBySearch and
 * GetItemsBySearch either binary-search an index for record positions or scan every data file, and
 * GetAllItems scans them all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Windows;

namespace MyPersonalDB.sql
{
    public static class FileManager
    {
        /// <summary>
        /// Written only by CreateDatabase and LoadDatabase. Every other member reads DB without a
        /// null check, so calling one of them first throws NullReferenceException. TruncateTable
        /// and DropTable replace it with a fresh Database through LoadDatabase.
        /// </summary>
        public static Database DB { get; private set; }

        /*
         Indices
         */

        //Procura na estrutura de indice a posicao do primeiro valor igual que aparecer, rastreia no arquivo pelo registro
        private static uint SearchPositionInIndex(Index index, Value value)
        {
            // Returns the record position of one entry whose key equals value, found by binary
            // search over the sorted file "table.field.index" in the database directory. With
            // fieldSize 4 each entry takes 8 bytes, so a 40-byte file holds entries 0 to 4. The
            // range [init, end) counts entries, not bytes.
            string indexName = Path.Combine(DB.GetDirectory(), index.GetField().GetTable().GetName() + "." + index.GetField().GetName() + ".index");
            int fieldSize = index.GetField().GetSize();

            FileInfo fileInf = new FileInfo(indexName);
            long filesize = fileInf.Length;

            // The whole index is loaded into a MemoryStream, so the search reads a snapshot in
            // memory rather than holding the file open.
            MemoryStream fs = new MemoryStream(File.ReadAllBytes(indexName));
            BinaryReader br = new BinaryReader(fs);

            int indexSize = fieldSize + 4; //Tamanho do indice igual a coluna + posicao do arquivo(uint)

            long init, end;
            init = 0;
            end = filesize / indexSize;//Pois vamos ler sempre de uma posicao em posicao registro

            long middle;

            while (init < end)
            {
                middle = (init + end) / 2;
                fs.Position = middle * indexSize;

                byte[] bytesRead = br.ReadBytes(fieldSize);

                // CompareValue is read as 0 for equal and -1 for value being smaller; any other
                // result is handled as value being greater.
                int comparisonResult = value.CompareValue(bytesRead);

                if (comparisonResult == 0)//Achou
                {
                    // After the key bytes the reader sits on that entry's uint, so this returns
                    // the stored position. With duplicate keys it may be any of the equal entries,
                    // not necessarily the first.
                    return br.ReadUInt32();
                }
                else if (comparisonResult == -1)//value eh menor value
                {
                    // The position is middle*indexSize+fieldSize, and since fieldSize is smaller
                    // than indexSize the integer division drops back to middle. With indexSize 8
                    // and middle 3 the position is 28, and 28/8 = 3, so end becomes middle.
                    end = fs.Position / indexSize;
                }
                else//value eh maior que value2
                {
                    // The same division gives init = middle + 1, so the entry just compared leaves
                    // the range.
                    init = fs.Position / indexSize + 1;
                }
            }
            // uint.MaxValue means no entry matched. An empty index file gives end 0, skips the
            // loop and lands here.
            return uint.MaxValue;
        }

        /// <summary>
        /// Returns the record positions of every index entry whose key is greater than or equal to
        /// value, in index order. A binary search finds a matching entry or the point where the
        /// range closes, and from there the uints of the following entries are read until the end
        /// of the stream.
        /// </summary>
        private static List<uint> SearchPositionInIndexGreaterEqual(Index index, Value value)
        {
            List<uint> fileAdd = new List<uint>();

            string indexName = Path.Combine(DB.GetDirectory(), index.GetField().GetTable().GetName() + "." + index.GetField().GetName() + ".index");
            int fieldSize = index.GetField().GetSize();

            FileInfo fileInf = new FileInfo(indexName);
            long filesize = fileInf.Length;

            MemoryStream fs = new MemoryStream(File.ReadAllBytes(indexName));
            BinaryReader br = new BinaryReader(fs);

            int indexSize = fieldSize + 4; //Tamanho do indice igual a coluna + posicao do arquivo(uint)

            long init, end;
            init = 0;
            end = filesize / indexSize;//Pois vamos ler sempre de uma posicao em posicao registro

            long middle;

            while (init < end)
            {
                middle = (init + end) / 2;
                fs.Position = middle * indexSize;

                byte[] bytesRead = br.ReadBytes(fieldSize);

                int comparisonResult = value.CompareValue(bytesRead);

                if (comparisonResult == 0)//Achou
                {
                    // tempPos is the offset of the found entry's uint. Each step reads the
                    // previous entry's key at tempPos - indexSize - fieldSize, which is
                    // (middle-1)*indexSize. The test tempPos >= indexSize holds only while a
                    // previous entry exists, so entry 0 ends the walk. Example with fieldSize 4,
                    // keys [1,2,2,3] and value 2: the search lands on entry 2 (tempPos 20), steps
                    // to 12 because entry 1 also holds 2, then stops at entry 0.
                    long tempPos = fs.Position;
                    while (tempPos >= indexSize)//volta ate o primeiro igual
                    {
                        fs.Position = tempPos - indexSize - fieldSize;
                        if (value.CompareValue(br.ReadBytes(fieldSize)) != 0) { break; }
                        tempPos -= indexSize;
                    }
                    // Collects from the first equal entry to the end of the file. In the example
                    // above this reads offsets 12, 20 and 28, the positions stored in entries 1, 2
                    // and 3.
                    while (tempPos < fs.Length)
                    {
                        fs.Position = tempPos;
                        fileAdd.Add(br.ReadUInt32());
                        tempPos += indexSize;
                    }
                    return fileAdd;
                }
                else if (comparisonResult == -1)//value eh menor value
                {
                    end = fs.Position / indexSize;
                }
                else//value eh maior que value2
                {
                    init = fs.Position / indexSize + 1;
                    // The middle key is below value and no entry remains between init and end, so
                    // the middle entry is the last one below value. Adding indexSize moves from
                    // its uint to the next entry's uint, (middle+1)*indexSize+fieldSize. If the
                    // middle entry was the last in the file, that offset equals the stream length
                    // and the list stays empty.
                    if (init == end)
                    {
                        fs.Position += indexSize;
                        long tempPos = fs.Position;
                        while (tempPos < fs.Length)
                        {
                            fs.Position = tempPos;
                            fileAdd.Add(br.ReadUInt32());
                            tempPos += indexSize;
                        }
                        return fileAdd;
                    }
                }
            }
            // The loop ends with init equal to end, and here only after the smaller branch closed
            // the range. The stream then still sits on the uint of entry end, the first key
            // greater than value, so collection starts there. An empty file gives offset 0 against
            // length 0 and an empty list.
            if (init == end)
            {
                long tempPos = fs.Position;
                while (tempPos < fs.Length)
                {
                    fs.Position = tempPos;
                    fileAdd.Add(br.ReadUInt32());
                    tempPos += indexSize;
                }
                return fileAdd; 
            }
            return fileAdd;
        }

        /// <summary>
        /// Returns the positions of entries with keys strictly greater than value, in index order.
        /// It uses the same search as the greater-or-equal variant but skips forward past equal
        /// keys instead of back.
        /// </summary>
        private static List<uint> SearchPositionInIndexGreater(Index index, Value value)
        {
            List<uint> fileAdd = new List<uint>();


            string indexName = Path.Combine(DB.GetDirectory(), index.GetField().GetTable().GetName() + "." + index.GetField().GetName() + ".index");
            int fieldSize = index.GetField().GetSize();

            FileInfo fileInf = new FileInfo(indexName);
            long filesize = fileInf.Length;

            MemoryStream fs = new MemoryStream(File.ReadAllBytes(indexName));
            BinaryReader br = new BinaryReader(fs);

            int indexSize = fieldSize + 4; //Tamanho do indice igual a coluna + posicao do arquivo(uint)

            long init, end;
            init = 0;
            end = filesize / indexSize;//Pois vamos ler sempre de uma posicao em posicao registro

            long middle;

            while (init < end)
            {
                middle = (init + end) / 2;
                fs.Position = middle * indexSize;

                byte[] bytesRead = br.ReadBytes(fieldSize);

                int comparisonResult = value.CompareValue(bytesRead);

                if (comparisonResult == 0)//Achou
                {
                    // Starts at the next entry's uint and reads that entry's key at tempPos -
                    // fieldSize. Equal keys are passed, so tempPos ends on the uint of the first
                    // greater key or at the stream length. The walk only goes forward, so equal
                    // entries before the found one need no handling. Example with keys [1,2,2,3],
                    // fieldSize 4 and value 2: the search finds entry 2 (offset 20), tempPos
                    // starts at 28, entry 3 holds 3, and only offset 28 is collected.
                    long tempPos = fs.Position + indexSize;
                    while (tempPos < fs.Length)//pula os iguais seguintes
                    {
                        fs.Position = tempPos - fieldSize;
                        if (value.CompareValue(br.ReadBytes(fieldSize)) != 0) { break; }
                        tempPos += indexSize;
                    }
                    while (tempPos < fs.Length)
                    {
                        fs.Position = tempPos;
                        fileAdd.Add(br.ReadUInt32());
                        tempPos += indexSize;
                    }
                    return fileAdd;
                }
                else if (comparisonResult == -1)//value eh menor value
                {
                    end = fs.Position / indexSize;
                }
                else//value eh maior que value2
                {
                    init = fs.Position / indexSize + 1;
                    // Same close of the range as in the greater-or-equal search: the middle key is
                    // below value, so collection starts at the next entry's uint.
                    if (init == end)
                    {
                        fs.Position += indexSize;
                        long tempPos = fs.Position;
                        while (tempPos < fs.Length)
                        {
                            fs.Position = tempPos;
                            fileAdd.Add(br.ReadUInt32());
                            tempPos += indexSize;
                        }
                        return fileAdd;
                    }
                }
            }
            // Reached after the smaller branch closes the range; the stream is on the uint of
            // entry end, the first key above value.
            if (init == end)
            {
                long tempPos = fs.Position;
                while (tempPos < fs.Length)
                {
                    fs.Position = tempPos;
                    fileAdd.Add(br.ReadUInt32());
                    tempPos += indexSize;
                }
                return fileAdd;
            }
            
            return fileAdd;
        }

        /// <summary>
        /// Returns the positions of entries with keys less than or equal to value. They are
        /// collected from the last such entry back to entry 0, so the list is in descending key
        /// order.
        /// </summary>
        private static List<uint> SearchPositionInIndexLowerEqual(Index index, Value value)
        {
            List<uint> fileAdd = new List<uint>();

            string indexName = Path.Combine(DB.GetDirectory(), index.GetField().GetTable().GetName() + "." + index.GetField().GetName() + ".index");
            int fieldSize = index.GetField().GetSize();

            FileInfo fileInf = new FileInfo(indexName);
            long filesize = fileInf.Length;

            MemoryStream fs = new MemoryStream(File.ReadAllBytes(indexName));
            BinaryReader br = new BinaryReader(fs);

            int indexSize = fieldSize + 4; //Tamanho do indice igual a coluna + posicao do arquivo(uint)

            long init, end;
            init = 0;
            end = filesize / indexSize;//Pois vamos ler sempre de uma posicao em posicao registro

            long middle;

            while (init < end)
            {
                middle = (init + end) / 2;
                fs.Position = middle * indexSize;

                byte[] bytesRead = br.ReadBytes(fieldSize);

                int comparisonResult = value.CompareValue(bytesRead);

                if (comparisonResult == 0)//Achou
                {
                    // Each step reads the next entry's key at tempPos + indexSize - fieldSize,
                    // which is (middle+1)*indexSize. It advances while that key is equal and the
                    // next entry's uint lies inside the stream, so tempPos ends on the uint of the
                    // last equal entry.
                    long tempPos = fs.Position;
                    while (tempPos + indexSize < fs.Length)//avanca ate o ultimo igual
                    {
                        fs.Position = tempPos + indexSize - fieldSize;
                        if (value.CompareValue(br.ReadBytes(fieldSize)) != 0) { break; }
                        tempPos += indexSize;
                    }
                    // Walks backward one entry at a time. Entry 0's uint is at offset fieldSize;
                    // subtracting indexSize makes tempPos negative, which ends the loop right
                    // after entry 0 is added.
                    while (tempPos >= 0)
                    {
                        fs.Position = tempPos;
                        fileAdd.Add(br.ReadUInt32());
                        tempPos -= indexSize;
                    }
                    return fileAdd;
                }
                else if (comparisonResult == -1)//value eh menor value
                {
                    end = fs.Position / indexSize;
                }
                else//value eh maior que value2
                {
                    init = fs.Position / indexSize + 1;
                    // Every entry up to middle is below value and none remain to check. Collection
                    // therefore starts at the middle entry's uint, where the stream already is,
                    // and runs back to entry 0.
                    if (init == end)
                    {
                        long tempPos = fs.Position;
                        while (tempPos >= 0)
                        {
                            fs.Position = tempPos;
                            fileAdd.Add(br.ReadUInt32());
                            tempPos -= indexSize;
                        }
                        return fileAdd;
                    }
                }
            }
            // The loop ended through the smaller branch, so entry end is the first key above value
            // and collection starts at the uint of entry end-1. With end 0, or an empty file, the
            // start is negative and the list is empty.
            if (init == end)
            {
                long tempPos = fs.Position - indexSize;
                while (tempPos >= 0)
                {
                    fs.Position = tempPos;
                    fileAdd.Add(br.ReadUInt32());
                    tempPos -= indexSize;
                }
                return fileAdd;
            }
            return fileAdd;
        }

        /// <summary>
        /// Returns the positions of entries with keys strictly less than value, in descending
        /// order. It steps back past keys equal to value and then collects down to entry 0.
        /// </summary>
        private static List<uint> SearchPositionInIndexLower(Index index, Value value)
        {
            List<uint> fileAdd = new List<uint>();

            string indexName = Path.Combine(DB.GetDirectory(), index.GetField().GetTable().GetName() + "." + index.GetField().GetName() + ".index");
            int fieldSize = index.GetField().GetSize();

            FileInfo fileInf = new FileInfo(indexName);
            long filesize = fileInf.Length;

            MemoryStream fs = new MemoryStream(File.ReadAllBytes(indexName));
            BinaryReader br = new BinaryReader(fs);

            int indexSize = fieldSize + 4; //Tamanho do indice igual a coluna + posicao do arquivo(uint)

            long init, end;
            init = 0;
            end = filesize / indexSize;//Pois vamos ler sempre de uma posicao em posicao registro

            long middle;

            while (init < end)
            {
                middle = (init + end) / 2;
                fs.Position = middle * indexSize;

                byte[] bytesRead = br.ReadBytes(fieldSize);

                int comparisonResult = value.CompareValue(bytesRead);

                if (comparisonResult == 0)//Achou
                {
                    // tempPos starts on the previous entry's uint, and the key read at tempPos -
                    // fieldSize belongs to that same entry. Equal keys are passed, so tempPos
                    // stops on the last smaller key. Example with keys [1,2,2,3], fieldSize 4 and
                    // value 2: the search finds entry 2 at 20, tempPos goes to 12 (entry 1,
                    // equal), then 4 (entry 0, key 1), so only offset 4 is read.
                    long tempPos = fs.Position - indexSize;
                    while (tempPos >= 0)//pula os iguais anteriores
                    {
                        fs.Position = tempPos - fieldSize;
                        if (value.CompareValue(br.ReadBytes(fieldSize)) != 0) { break; }
                        tempPos -= indexSize;
                    }
                    while (tempPos >= 0)
                    {
                        fs.Position = tempPos;
                        fileAdd.Add(br.ReadUInt32());
                        tempPos -= indexSize;
                    }
                    return fileAdd;
                }
                else if (comparisonResult == -1)//value eh menor value
                {
                    end = fs.Position / indexSize;
                }
                else//value eh maior que value2
                {
                    init = fs.Position / indexSize + 1;
                    // Same close of the range as in the lower-or-equal search: the middle entry is
                    // the last one below value, and collection runs back from its uint.
                    if(init == end)
                    {
                        long tempPos = fs.Position;
                        while (tempPos >= 0)
                        {
                            fs.Position = tempPos;
                            fileAdd.Add(br.ReadUInt32());
                            tempPos -= indexSize;
                        }
                        return fileAdd;
                    }
                }
            }
            // Entry end is the first key not below value, so collection starts one entry earlier.
            if (init == end)
            {
                long tempPos = fs.Position - indexSize;
                while (tempPos >= 0)
                {
                    fs.Position = tempPos;
                    fileAdd.Add(br.ReadUInt32());
                    tempPos -= indexSize;
                }
                return fileAdd;
            }
            return fileAdd;
        }

        /// <summary>
        /// Returns the positions of every entry whose key differs from value, in file order. It
        /// scans linearly and does not use the sorted order.
        /// </summary>
        private static List<uint> SearchPositionInIndexDifferent(Index index, Value value)
        {
            List<uint> fileAdd = new List<uint>();


            string indexName = Path.Combine(DB.GetDirectory(), index.GetField().GetTable().GetName() + "." + index.GetField().GetName() + ".index");
            int fieldSize = index.GetField().GetSize();

            FileInfo fileInf = new FileInfo(indexName);
            long filesize = fileInf.Length;

            MemoryStream fs = new MemoryStream(File.ReadAllBytes(indexName));
            BinaryReader br = new BinaryReader(fs);

            int indexSize = fieldSize + 4; //Tamanho do indice igual a coluna + posicao do arquivo(uint)

            long init, end;
            init = 0;
            end = filesize / indexSize;//Pois vamos ler sempre de uma posicao em posicao registro

            fs.Position = 0;
            // init is reused as a byte offset. After each entry it is set to the next entry's uint
            // offset, so the scan continues while that entry's key fits in the stream. It starts
            // at 0, so an empty file returns an empty list.
            while (init < fs.Length)
            {
                byte[] bytesRead = br.ReadBytes(fieldSize);
                int comparisonResult = value.CompareValue(bytesRead);
                if (comparisonResult != 0)
                {
                    fileAdd.Add(br.ReadUInt32());
                }
                else
                {
                    // The matching entry's position is not wanted, but its 4 bytes are stepped
                    // over so the next read starts on a key.
                    fs.Position += 4;//To skip the uint that would be readed
                }
                init = fs.Position;
                init += fieldSize;
            }
            return fileAdd;
        }

        /// <summary>
        /// Maps a comparison Operation to one of the range searches above; an Operation not listed
        /// here returns the empty list.
        /// </summary>
        private static List<uint> SearchPositionInIndex(Index index, Value value, Operation op)
        {
            List<uint> fileAdd = new List<uint>();
            switch (op)
            {
                case Operation.Different:
                     fileAdd = SearchPositionInIndexDifferent(index, value);
                    break;
                case Operation.Equal:
                    // Equal keeps the positions found both by the >= and the <= search. Intersect
                    // also drops repeated positions and keeps the order of the first list.
                    fileAdd = SearchPositionInIndexGreaterEqual(index, value).Intersect(SearchPositionInIndexLowerEqual(index, value)).ToList();//todos os iguais
                    break;
                case Operation.GreaterEqual:
                    fileAdd = SearchPositionInIndexGreaterEqual(index, value);
                    break;
                case Operation.GreaterThan:
                    fileAdd = SearchPositionInIndexGreater(index, value);
                    break;
                case Operation.LowerEqual:
                    fileAdd = SearchPositionInIndexLowerEqual(index, value);
                    break;
                case Operation.LowerThan:
                    fileAdd = SearchPositionInIndexLower(index, value);
                    break;
            }
            return fileAdd;
        }

        //Cria a estrutura de indice para a tabela e campo especificados
        private static void CreateIndex(Index index)
        {
            // The file name matches the one that every search and InsertIntoIndex build.
            // File.Create makes an empty file or empties an existing one, and Close releases the
            // handle so later FileMode.Open calls can open it.
            string indexName = index.GetField().GetTable().GetName() + "." + index.GetField().GetName() + ".index";
            System.IO.File.Create(Path.Combine(DB.GetDirectory(), indexName)).Close();
        }

        //Adiciona nova referencia a iindice na estrutura de indice
        private static void InsertIntoIndex(Index index, Value value, uint pos)
        {
            // Inserts one (key, position) entry and keeps the entries sorted ascending by key, so
            // the binary searches above stay valid. Entries with equal keys end up next to each
            // other.
            string indexName = Path.Combine(DB.GetDirectory(), index.GetField().GetTable().GetName() + "." + index.GetField().GetName() + ".index");
            int fieldSize = index.GetField().GetSize();
            byte[] valueBytes = value.ToByteArray();
            byte[] key = new byte[fieldSize];//a chave ocupa o tamanho do campo, como os leitores do indice esperam
            // The key array starts zero-filled, so a shorter value is padded and a longer one cut
            // to fieldSize. A 3-byte value in a 10-byte field is stored as those 3 bytes plus 7
            // zero bytes.
            Array.Copy(valueBytes, key, Math.Min(fieldSize, valueBytes.Length));

            FileInfo fileInf = new FileInfo(indexName);
            long filesize = fileInf.Length;

            // FileMode.Open needs the file made by CreateIndex; reads and writes share this one
            // stream.
            FileStream fs = new FileStream(indexName, FileMode.Open);
            BinaryReader br = new BinaryReader(fs);

            //File Vazio
            if (fs.Length == 0)
            {
                // An empty index simply receives the entry as entry 0.
                BinaryWriter bw = new BinaryWriter(fs);
                bw.Write(key);
                bw.Write(pos);
                bw.Close();
                fs.Close();
                br.Close();
                return;
            }
            // The new key is compared with the last entry's key first. When it is greater, the
            // entry is appended without a search or a shift, which is the cheap path for rising
            // keys such as sequential ids.
            fs.Position = fs.Length - fieldSize - 4;//posicao do valor p verificar

            if (value.CompareValue(br.ReadBytes(fieldSize)) == 1)//chave eh maior que o valor do último
            {
                fs.Position = fs.Length;
                BinaryWriter bw = new BinaryWriter(fs);
                bw.Write(key);
                bw.Write(pos);
                fs.Close();
                bw.Close();
                br.Close();
                return;
            }
            int indexSize = fieldSize + 4; //Tamanho do indice igual a coluna + posicao do arquivo(uint)

            long init, end;
            init = 0;
            end = filesize / indexSize;//Pois vamos ler sempre de uma posicao em posicao registro

            long middle;

            while (init < end)
            {
                // Searches entry numbers in [init, end) for the insertion point. The entry is then
                // written there and the rest of the file is rewritten after it, so no gaps appear.
                middle = (init + (end - init) / 2);
                fs.Position = middle * indexSize;
                byte[] bytesRead = br.ReadBytes(fieldSize);

                int comparisonResult = value.CompareValue(bytesRead);
                if (comparisonResult != 0)
                {
                    if (comparisonResult == -1)//value eh menor value
                    {
                        end = fs.Position / indexSize;
                    }
                    else//value eh maior que value2
                    {
                        init = fs.Position / indexSize + 1;
                        if (init == end)//elemento seguinte eh maior que a chave, insere no meio
                        {
                            // tempPositionPassed is (middle+1)*indexSize+fieldSize. The stream
                            // moves past the middle entry's uint to (middle+1)*indexSize, the tail
                            // from the next entry on is buffered, and the new entry is written at
                            // (middle+1)*indexSize followed by that tail, so every later entry
                            // moves back by indexSize. Example with fieldSize 4, keys [1,3,5] and
                            // value 2: the last compare is entry 0, so the tail [3,5] is read from
                            // offset 8 and written after the new entry at 8.
                            long tempPositionPassed = fs.Position + indexSize;
                            fs.Position += 4;
                            byte[] bytesBehind = br.ReadBytes((int)(fs.Length - fs.Position));

                            BinaryWriter bw = new BinaryWriter(fs);
                            fs.Position = tempPositionPassed - fieldSize;
                            bw.Write(key);
                            bw.Write(pos);
                            bw.Write(bytesBehind);

                            fs.Close();
                            bw.Close();
                            br.Close();
                            return;
                        }
                    }
                }
                if (init == end || comparisonResult == 0)//elemento seguinte eh maior ou igual a chave, insere no meio
                {
                    // The new entry goes in front of the entry just compared: either its key
                    // equals value, or the range closed on it as the first greater key. The tail
                    // from that entry's start, middle*indexSize, is buffered and written back
                    // after the new entry. Example with fieldSize 4, keys [1,3,5] and value 4: the
                    // last compare is entry 2 (key 5), end becomes 2, and the new entry is written
                    // at 16 with key 5 moved to 24.
                    long tempPositionPassed = fs.Position;
                    fs.Position -= fieldSize;
                    byte[] bytesBehind = br.ReadBytes((int)(fs.Length - fs.Position));

                    BinaryWriter bw = new BinaryWriter(fs);
                    fs.Position = tempPositionPassed - fieldSize;
                    bw.Write(key);
                    bw.Write(pos);
                    bw.Write(bytesBehind);

                    fs.Close();
                    bw.Close();
                    br.Close();
                    return;
                }
            }
        }
        /*
         * Gerenciamento de DB's, Tabelas no Disco
         */
        public static void CreateDatabase(Database db)
        {
            // Fails if a folder with this name already exists under the application's data folder.
            // The new database becomes current with no tables loaded.
            if (DatabaseExists(db.Name))
            {
                throw new Exception("Database already exists");
            }
            Directory.CreateDirectory(db.GetDirectory());
            DB = db;
        }

        /// <summary>
        /// Writes a table's descriptor, its first empty data file and an empty index file for each
        /// indexed field, then registers the table in DB. A name already in DB throws. The files
        /// are written before AddTable, so an exception while writing them leaves DB without the
        /// table.
        /// </summary>
        public static void CreateTable(Table table)
        {
            if (DB.TableExists(table.GetName()))
            {
                throw new Exception("Table already exists");
            }
            else
            {
                var tableDesc = new TableJsonPattern(table);
                // filesCount 1 and one file entry match the single data file created below.
                tableDesc.filesCount = 1;
                tableDesc.files = new List<JsonFileDesc>();
                tableDesc.files.Add(new JsonFileDesc(0, 0));
                string json = JsonConvert.SerializeObject(tableDesc);
                var path = System.IO.Path.Combine(DB.GetDirectory(), table.GetName());
                File.WriteAllText(Path.ChangeExtension(path, ".desc"), json);
                // "0000" is the first of the four-digit numbers that AddRecord uses for later data
                // files. Every reader finds these files through the pattern "table.*.data".
                File.Create(path + ".0000.data").Close();
                //Criamos um index para cada campo da tabela que aceite index
                foreach (KeyValuePair<string, Field> pair in table.GetFields())
                {
                    if (pair.Value.HasIndex())
                    {
                        CreateIndex(pair.Value.GetIndex());
                    }                
                }
                DB.AddTable(table);
            }
        }

        /// <summary>
        /// Replaces DB with a new Database for name and rebuilds its tables from each "*.desc" file
        /// in its directory. A descriptor that fails to parse or build is logged and skipped, so
        /// the other tables still load.
        /// </summary>
        public static void LoadDatabase(string name)
        {
            if (!DatabaseExists(name)) { throw new ArgumentException("Database does not exist."); }
            DB = new Database(name);

            // busca pelas tabelas existents
            DirectoryInfo di = new DirectoryInfo(DB.GetDirectory());
            foreach (var file in di.GetFiles("*.desc"))
            {
                Console.WriteLine("Achou um desc");
                using (StreamReader sr = new StreamReader(file.OpenRead()))
                {
                    var json = sr.ReadToEnd();
                    try
                    {
                        var pattern = JsonConvert.DeserializeObject<TableJsonPattern>(json);
                        Console.WriteLine("Rows count: " + pattern.rowsCount);
                        // The table name is the descriptor's file name without ".desc", so
                        // renaming the file renames the table.
                        String tableName = Path.GetFileNameWithoutExtension(file.Name);
                        var table = new Table(DB, pattern, tableName);

                        //Pesquisar por field index
                        foreach (KeyValuePair<string, Field> pair in table.GetFields())
                        {
                            if (pair.Value.HasIndex())
                            {
                                // Each index is given its field because index file paths are built
                                // from index.GetField().GetTable().GetName().
                                pair.Value.GetIndex().SetField(pair.Value);
                            }
                        }
                        DB.AddTable(table);
                        Console.WriteLine("Inseriu table {0}", table.GetName());
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Erro ao deserializar " + e.StackTrace);
                    }
                }
            }
        }

        public static bool DatabaseExists(string name)
        {
            // Databases live in a "data" folder under the application base directory; only the
            // folder's existence is checked.
            return Directory.Exists(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name));
        }

        /*
         * Gerenciamento das linhas de uma tabela no disco
         */

        public static List<Value> GetKeysBySearch(Condition cond)
        {
            // Returns, as ValueInt, the ids of records whose field in cond.Val1 matches the
            // condition; Val1 must be a ValueField or the cast throws. Records are found through
            // the field's index when it has one, and otherwise by reading every data file of the
            // table.
            List<Value> responses = new List<Value>();
            FieldDesc fd = ((ValueField)cond.Val1).GetValue();
            Field col = ConvertToField(fd);

            DirectoryInfo di = new DirectoryInfo(DB.GetDirectory());

            // Matches each numbered data file of the table, such as "table.0000.data" and
            // "table.0001.data".
            string filter = fd.Table + ".*.data";

            var datafiles = di.GetFiles(filter);

            //Se o campo do Where aceita index, usar ele para achar as primeiras posscibilidades de dados a serem lidos no arquivo
            if (col.HasIndex())
            {
                // Each index result is a byte position. The data files are treated as one
                // sequence: fileCountDiff adds up the lengths of the files skipped so far, and the
                // position minus that sum is the offset inside the file that holds it. With files
                // of 100 and 50 bytes, position 120 skips the first file (sum 100) and is read at
                // offset 20 of the second.
                List<uint> searchResult = SearchPositionInIndex(col.GetIndex(), cond.Val2, cond.Op);
                foreach (var registerPosition in searchResult)
                {
                    //Le o arquivo
                    uint fileCountDiff = 0;
                    foreach (var df in datafiles)
                    {
                        if (df.Length + fileCountDiff > registerPosition) //In this case, only one occurrence was found in the index file
                        {
                            using (BinaryReader fRead = new BinaryReader(df.Open(FileMode.Open)))
                            {
                                // A record starts with the active flag byte and then a 4-byte id.
                                // Only the id is used, and cond is not checked again because the
                                // index search already applied it.
                                fRead.BaseStream.Position = registerPosition - fileCountDiff; // goes to last occurence position                                              
                                Convert.ToBoolean(fRead.ReadByte()); //apenas hack -> nao uso o active nesse metodo
                                uint registerId = BitConverter.ToUInt32(fRead.ReadBytes(4), 0);
                                responses.Add(new ValueInt((int)registerId));
                            }
                        }
                        else
                        {
                            fileCountDiff += (uint)df.Length;
                        }
                    }
                }
            }
            else//Le sequencialmente
            {
                // Without an index, each record is decoded in turn. A record holds a 9-byte header
                // (active flag, id, number of stored fields), then one 9-byte directory entry per
                // stored field (field id byte, 4-byte offset, 4-byte size), then the values back
                // to back. Offsets count from the start of the value area: values of 4 and 6 bytes
                // get offsets 0 and 4, and the record takes 9 + 18 + 10 = 37 bytes.
                foreach (var fi in datafiles)
                {
                    using (FileStream FStream = fi.Open(FileMode.Open))//: 0 Active 1-4 ID 5-8 Fields count
                    {
                        long length = FStream.Length;
                        using (BinaryReader fRead = new BinaryReader(FStream))
                        {
                            while (FStream.Position < length)
                            {
                                Convert.ToBoolean(fRead.ReadByte());
                                byte[] idBytes = fRead.ReadBytes(4);
                                byte[] fieldsCountBytes = fRead.ReadBytes(4);

                                // The numbers are read as little-endian; on a big-endian host the
                                // bytes are reversed before conversion.
                                if (!BitConverter.IsLittleEndian)
                                {
                                    Array.Reverse(idBytes);
                                    Array.Reverse(fieldsCountBytes);
                                }
                                int registerId = BitConverter.ToInt32(idBytes, 0);
                                int fieldsCount = BitConverter.ToInt32(fieldsCountBytes, 0);

                                int[] fieldPosition = new int[fieldsCount];
                                int[] fieldOffset = new int[fieldsCount];
                                int[] byteSize = new int[fieldsCount];

                                // Sum of all value sizes, used after the field loop to jump over
                                // the value area to the next record.
                                int totalRegisterSize = 0;

                                for (int i = 0; i < fieldsCount; i++)
                                {
                                    fieldPosition[i] = Convert.ToInt32(fRead.ReadByte());
                                    byte[] offsetBytes = fRead.ReadBytes(4);
                                    byte[] sizeBytes = fRead.ReadBytes(4);

                                    if (!BitConverter.IsLittleEndian)
                                    {
                                        Array.Reverse(sizeBytes);
                                        Array.Reverse(offsetBytes);
                                    }

                                    fieldOffset[i] = BitConverter.ToInt32(offsetBytes, 0);
                                    byteSize[i] = BitConverter.ToInt32(sizeBytes, 0);
                                    totalRegisterSize += byteSize[i];
                                }

                                for (int i = 0; i < fieldsCount; i++)
                                {
                                    // Only the directory entry whose id equals the condition
                                    // field's id is decoded. A record that does not store that
                                    // field never reaches cond.Verify and is not returned.
                                    if (fieldPosition[i] == col.GetId())
                                    {
                                        // The reader is at the start of the value area, so moving
                                        // forward by the field offset lands on its value.
                                        FStream.Position += fieldOffset[i];
                                        byte[] fieldValueBytes = fRead.ReadBytes(byteSize[i]);

                                        // Field types other than Int, Char and Varchar leave val
                                        // as ValueNull.
                                        Value val = new ValueNull();
                                        switch (col.GetType())
                                        {
                                            case FieldType.Int:
                                                if (!BitConverter.IsLittleEndian)
                                                {
                                                    Array.Reverse(fieldValueBytes);
                                                }
                                                val = new ValueInt(BitConverter.ToInt32(fieldValueBytes, 0));
                                                break;
                                            case FieldType.Char:
                                            case FieldType.Varchar:
                                                // Strings are decoded with Encoding.Default, so the
                                                // stored bytes must be in that same encoding.
                                                val = new ValueString(System.Text.Encoding.Default.GetString(fieldValueBytes));
                                                break;
                                        }

                                        //Analyze value match
                                        if (cond.Verify(val))
                                        {
                                            responses.Add(new ValueInt(registerId));
                                        }
                                        // Moving back by offset plus size returns to the start of
                                        // the value area, which the skip after the loop relies on.
                                        FStream.Position -= (fieldOffset[i] + byteSize[i]);
                                        break;
                                    }
                                }
                                FStream.Position += totalRegisterSize;//tambem quando o campo eh NULL e nao esta no registro
                            }
                        }
                    }
                }
        }

            return responses;
        }
        //"Where id = 0"
        public static List<ItemResult> GetItemsBySearch(Condition cond, List<FieldDesc> toGet)
        {
            // Returns the requested fields of the records that match cond. The table comes from
            // toGet[0], each requested name is looked up in that table, and results are keyed by
            // each request's Mask.
            List<ItemResult> responses = new List<ItemResult>();
            Field col = ConvertToField(((ValueField)cond.Val1).GetValue());

            DirectoryInfo di = new DirectoryInfo(DB.GetDirectory());

            string filter = toGet[0].Table + ".*.data";

            Table t = DB.GetTable(toGet[0].Table);

            //Cria os dicionarios de nomes
            Dictionary<int, string> fieldNames = new Dictionary<int, string>();
            // fieldNames maps a field id to its name for type lookup, and responseNames maps the
            // id to the mask used as the result key. Requesting the same field twice makes
            // Dictionary.Add throw ArgumentException.
            Dictionary<int, string> responseNames = new Dictionary<int, string>();

            foreach (var pair in t.GetFields())
            {
                fieldNames.Add(pair.Value.GetId(), pair.Key);
            }

            //Determina os campos a serem retornados
            List<Byte> fieldsToGet = new List<byte>();

            foreach (var item in toGet)
            {
                var id = t.GetField(item.Name).GetId();
                fieldsToGet.Add(id);
                responseNames.Add(id, item.Mask);
            }

            var datafiles = di.GetFiles(filter);

            //Se o campo do Where aceita index, usar ele para achar as primeiras posscibilidades de dados a serem lidos no arquivo
            if (col.HasIndex() && !(cond.Val2 is ValueNull))//o indice nao guarda NULL
            {
                // Index positions are mapped to data files the same way as in GetKeysBySearch.
                List<uint> searchResult = SearchPositionInIndex(col.GetIndex(), cond.Val2, cond.Op);
                foreach (var registerPosition in searchResult)
                {
                    //Le o arquivo
                    uint fileCountDiff = 0;
                    foreach (var df in datafiles)
                    {
                        if (df.Length + fileCountDiff > registerPosition) //In this case, only one occurrence was found in the index file
                        {
                            using (BinaryReader fRead = new BinaryReader(df.Open(FileMode.Open)))
                            {
                                fRead.BaseStream.Position = registerPosition - fileCountDiff; // goes to last occurence position                                              
                                Convert.ToBoolean(fRead.ReadByte()); //apenas hack -> nao uso o active nesse metodo
                                byte[] idBytes = fRead.ReadBytes(4);
                                byte[] fieldsCountBytes = fRead.ReadBytes(4);

                                if (!BitConverter.IsLittleEndian)
                                {
                                    Array.Reverse(idBytes);
                                    Array.Reverse(fieldsCountBytes);
                                }
                                int registerId = BitConverter.ToInt32(idBytes, 0);
                                int fieldsCount = BitConverter.ToInt32(fieldsCountBytes, 0);

                                byte[] fieldPosition = new byte[fieldsCount];
                                int[] fieldOffset = new int[fieldsCount];
                                int[] byteSize = new int[fieldsCount];


                                for (int i = 0; i < fieldsCount; i++)
                                {
                                    fieldPosition[i] = fRead.ReadByte();
                                    byte[] offsetBytes = fRead.ReadBytes(4);
                                    byte[] sizeBytes = fRead.ReadBytes(4);

                                    if (!BitConverter.IsLittleEndian)
                                    {
                                        Array.Reverse(sizeBytes);
                                        Array.Reverse(offsetBytes);
                                    }

                                    fieldOffset[i] = BitConverter.ToInt32(offsetBytes, 0);
                                    byteSize[i] = BitConverter.ToInt32(sizeBytes, 0);
                                }

                                // The ItemResult keeps the index position, which is the combined
                                // offset across data files.
                                ItemResult response = new ItemResult(registerId, registerPosition);
                                // Each stored field whose id was requested is decoded. Fields
                                // missing from the record do not appear in the result, and the
                                // condition is not checked again here.
                                for (int i = 0; i < fieldsCount; i++)
                                {
                                    //Obtem dados dos campos a serem retornados
                                    if (fieldsToGet.Contains(fieldPosition[i]))
                                    {
                                        fRead.BaseStream.Position += fieldOffset[i];
                                        byte[] fieldValueBytes = fRead.ReadBytes(byteSize[i]);

                                        Value val = new ValueNull();
                                        var type = t.GetField(fieldNames[fieldPosition[i]]).GetType();
                                        switch (type)
                                        {
                                            case FieldType.Int:
                                                if (!BitConverter.IsLittleEndian)
                                                {
                                                    Array.Reverse(fieldValueBytes);
                                                }
                                                val = new ValueInt(BitConverter.ToInt32(fieldValueBytes, 0));
                                                break;
                                            case FieldType.Char:
                                            case FieldType.Varchar:
                                                val = new ValueString(System.Text.Encoding.Default.GetString(fieldValueBytes));
                                                break;
                                        }
                                        response.AddValue(responseNames[fieldPosition[i]], val);
                                        fRead.BaseStream.Position -= (fieldOffset[i] + byteSize[i]);
                                    }
                                }
                                responses.Add(response);
                                // continue moves on to the next data file.
                                continue;
                            }
                        }
                        else
                        {
                            fileCountDiff += (uint)df.Length;
                        }
                    }
                }
            }
            else//Le sequencialmente
            {
                foreach (var fi in datafiles)
                {
                    using (FileStream FStream = fi.Open(FileMode.Open))//: 0 Active 1-4 ID 5-8 Fields count
                    {
                        long length = FStream.Length;
                        using (BinaryReader r = new BinaryReader(FStream))
                        {
                            Console.WriteLine("O .data tem {0} bytes", length);
                            // positionsRead only numbers records in the console trace.
                            int positionsRead = 0;
                            while (FStream.Position < length)
                            {
                                positionsRead++;
                                // Offset of the record inside this data file, taken before its
                                // header is read.
                                uint registerPosition = (uint)FStream.Position;
                                Console.WriteLine("Registro {1} na pos {0}", registerPosition, positionsRead);
                                Convert.ToBoolean(r.ReadByte());
                                byte[] idBytes = r.ReadBytes(4);
                                byte[] fieldsCountBytes = r.ReadBytes(4);

                                if (!BitConverter.IsLittleEndian)
                                {
                                    Array.Reverse(idBytes);
                                    Array.Reverse(fieldsCountBytes);
                                }
                                int registerId = BitConverter.ToInt32(idBytes, 0);
                                int fieldsCount = BitConverter.ToInt32(fieldsCountBytes, 0);

                                byte[] fieldPosition = new byte[fieldsCount];
                                int[] fieldOffset = new int[fieldsCount];
                                int[] byteSize = new int[fieldsCount];

                                int totalRegisterSize = 0;

                                for (int i = 0; i < fieldsCount; i++)
                                {
                                    fieldPosition[i] = r.ReadByte();
                                    byte[] offsetBytes = r.ReadBytes(4);
                                    byte[] sizeBytes = r.ReadBytes(4);

                                    if (!BitConverter.IsLittleEndian)
                                    {
                                        Array.Reverse(sizeBytes);
                                        Array.Reverse(offsetBytes);
                                    }

                                    fieldOffset[i] = BitConverter.ToInt32(offsetBytes, 0);
                                    byteSize[i] = BitConverter.ToInt32(sizeBytes, 0);
                                    totalRegisterSize += (byteSize[i]);
                                }
                                ItemResult response = new ItemResult(registerId, registerPosition);

                                // Stays ValueNull when the record does not store the condition
                                // field, so cond.Verify is then called with ValueNull.
                                Value valToCompare = new ValueNull();
                                for (int i = 0; i < fieldsCount; i++)
                                {
                                    if (fieldPosition[i].Equals(col.GetId()))
                                    {
                                        FStream.Position += fieldOffset[i];
                                        byte[] fieldValueBytes = r.ReadBytes(byteSize[i]);
                                        switch (col.GetType())
                                        {
                                            case FieldType.Int:
                                                if (!BitConverter.IsLittleEndian)
                                                {
                                                    Array.Reverse(fieldValueBytes);
                                                }
                                                valToCompare = new ValueInt(BitConverter.ToInt32(fieldValueBytes, 0));
                                                break;
                                            case FieldType.Char:
                                            case FieldType.Varchar:
                                                valToCompare = new ValueString(System.Text.Encoding.Default.GetString(fieldValueBytes));
                                                break;
                                        }
                                        FStream.Position -= (fieldOffset[i] + byteSize[i]);
                                    }
                                }

                                // Requested fields are read only after the condition passes, using
                                // the same forward and back seeks as above.
                                if (cond.Verify(valToCompare))
                                {
                                    for (int i = 0; i < fieldsCount; i++)
                                    {
                                        //Obtém dados dos campos a serem retornados
                                        if (fieldsToGet.Contains(fieldPosition[i]))
                                        {
                                            FStream.Position += fieldOffset[i];
                                            byte[] fieldValueBytes = r.ReadBytes(byteSize[i]);

                                            Value val = new ValueNull();
                                            var type = t.GetField(fieldNames[fieldPosition[i]]).GetType();
                                            switch (type)
                                            {
                                                case FieldType.Int:
                                                    if (!BitConverter.IsLittleEndian)
                                                    {
                                                        Array.Reverse(fieldValueBytes);
                                                    }
                                                    val = new ValueInt(BitConverter.ToInt32(fieldValueBytes, 0));
                                                    break;
                                                case FieldType.Char:
                                                case FieldType.Varchar:
                                                    val = new ValueString(System.Text.Encoding.Default.GetString(fieldValueBytes));
                                                    break;
                                            }
                                            response.AddValue(responseNames[fieldPosition[i]], val);
                                            FStream.Position -= (fieldOffset[i] + byteSize[i]);
                                        }
                                    }
                                    responses.Add(response);
                                }


                                // Skips the value area; after the two field loops the stream is
                                // back at its start.
                                FStream.Position += totalRegisterSize;
                            }
                        }
                    }
                }
            }
            return responses;
        }
        
        /*
         No Where a gente usa esse metodo para pegar a posicao das chaves que froam encontradas nos indices
         Depois, a gente usa esse metodo para pegar os valores(campos) do registro que ta no arquivo, na posicao que a gente achou.
         */
        public static List<ItemResult> GetAllItems(List<FieldDesc> toGet)
        {
            // Returns the requested fields of every record in all data files of toGet[0]'s table,
            // read one after another. The elapsed time is written to the console.
            Stopwatch st = Stopwatch.StartNew();
            List<ItemResult> responses = new List<ItemResult>();
            

            DirectoryInfo di = new DirectoryInfo(DB.GetDirectory());

            string filter = toGet[0].Table + ".*.data";
            Table t = DB.GetTable(toGet[0].Table);

            //Cria os dicionarios de nomes
            Dictionary<int, string> fieldNames = new Dictionary<int, string>();
            Dictionary<int, string> responseNames = new Dictionary<int, string>();

            foreach (var pair in t.GetFields())
            {
                fieldNames.Add(pair.Value.GetId(), pair.Key);
            }

            //Determina os campos a serem retornados
            List<Byte> fieldsToGet = new List<byte>();

            foreach(var item in toGet)
            {
                var id = t.GetField(item.Name).GetId();
                fieldsToGet.Add(id);
                responseNames.Add(id, item.Mask);
            }

            //le sequencialmente, portanto, busca em todos os arquivos da tabela
            var datafiles = di.GetFiles(filter);

            foreach (var fi in datafiles)
            {
                using (FileStream FStream = fi.Open(FileMode.Open))//: 0 Active 1-4 ID 5-8 Fields count
                {
                    long length = FStream.Length;
                    using (BinaryReader r = new BinaryReader(FStream))
                    {
                        Console.WriteLine("O .data tem {0} bytes", length);
                        while (FStream.Position < length)
                        {
                            uint registerPosition = (uint)FStream.Position;
                            // The active flag is read and discarded, so every stored record is
                            // returned whatever the flag holds.
                            Convert.ToBoolean(r.ReadByte());
                            byte[] idBytes = r.ReadBytes(4);
                            byte[] fieldsCountBytes = r.ReadBytes(4);

                            if (!BitConverter.IsLittleEndian)
                            {
                                Array.Reverse(idBytes);
                                Array.Reverse(fieldsCountBytes);
                            }
                            int registerId = BitConverter.ToInt32(idBytes, 0);
                            int fieldsCount = BitConverter.ToInt32(fieldsCountBytes, 0);

                            byte[] fieldPosition = new byte[fieldsCount];
                            int[] fieldOffset = new int[fieldsCount];
                            int[] byteSize = new int[fieldsCount];

                            int totalRegisterSize = 0;

                            for (int i = 0; i < fieldsCount; i++)
                            {
                                fieldPosition[i] = r.ReadByte();
                                byte[] offsetBytes = r.ReadBytes(4);
                                byte[] sizeBytes = r.ReadBytes(4);

                                if (!BitConverter.IsLittleEndian)
                                {
                                    Array.Reverse(sizeBytes);
                                    Array.Reverse(offsetBytes);
                                }

                                fieldOffset[i] = BitConverter.ToInt32(offsetBytes, 0);
                                byteSize[i] = BitConverter.ToInt32(sizeBytes, 0);
                                totalRegisterSize += byteSize[i];
                            }
                            // The ItemResult keeps the record's offset within its own data file.
                            ItemResult response = new ItemResult(registerId, registerPosition);
                            for (int i = 0; i < fieldsCount; i++)
                            {
                                // Fields not stored in the record are left out of the result
                                // rather than set to NULL.
                                if (fieldsToGet.Contains(fieldPosition[i]))
                                {
                                    FStream.Position += fieldOffset[i];
                                    byte[] fieldValueBytes = r.ReadBytes(byteSize[i]);
                                    
                                    Value val = new ValueNull();
                                    var type = t.GetField(fieldNames[fieldPosition[i]]).GetType();
                                    switch (type)
                                    {
                                        case FieldType.Int:
                                            if (!BitConverter.IsLittleEndian)
                                            {
                                                Array.Reverse(fieldValueBytes);
                                            }
                                            val = new ValueInt(BitConverter.ToInt32(fieldValueBytes, 0));
                                            break;
                                        case FieldType.Char:
                                        case FieldType.Varchar:
                                            val = new ValueString(System.Text.Encoding.Default.GetString(fieldValueBytes));
                                            break;
                                    }
                                    response.AddValue(responseNames[fieldPosition[i]], val);
                                    FStream.Position -= (fieldOffset[i] + byteSize[i]);
                                }
                            }
                            FStream.Position += totalRegisterSize;
                            responses.Add(response);
                        }
                    }
                }
            }
            st.Stop();
            Console.WriteLine("Tempo para buscar todos itens -> {0}ms", st.ElapsedMilliseconds);
            return responses;
        }
        

        /// <summary>
        /// Resolves each description to the Field of its table in DB. A description naming a
        /// missing table throws, and no list is returned.
        /// </summary>
        public static List<Field> ConvertToField(List<FieldDesc> fieldDesc)
        {
            List<Field> lstCol = new List<Field>();
            foreach (FieldDesc col in fieldDesc)
            {
                if (DB.TableExists(col.Table)) {
                    Field colToAdd = DB.GetTable(col.Table).GetField(col.Name);
                    lstCol.Add(colToAdd);
                }
                else
                {
                    throw new Exception("Table " + col.Table + " does not exist in the current context");
                }
            }
            return lstCol;
        }

        /// <summary>
        /// Unlike the list overload, this does not check first that the table exists.
        /// </summary>
        public static Field ConvertToField(FieldDesc fieldDesc)
        {
            return DB.GetTable(fieldDesc.Table).GetField(fieldDesc.Name);
        }

        public static Table ConvertToTable (TableDesc tableDesc)
        {
            // Looks the table up by name only; the rest of the description is not used.
            return DB.GetTable(tableDesc.Name);
        }

        public static void AddRecord(TableDesc table, ItemResult item)
        {
            // Passes true for skipTests, so missing fields are neither filled nor rejected and no
            // new data file is started.
            AddRecord(table, item, true);
        }

        /// <summary>
        /// Appends one record for item to the table's last data file, adds each indexed non-NULL
        /// value to its index, increments the row count and rewrites the descriptor. A table
        /// missing from DB throws before any file is touched.
        /// </summary>
        public static void AddRecord(TableDesc table, ItemResult item, bool skipTests) 
        {
            if (!DB.TableExists(table.Name))
            {
                throw new Exception("Table does not exist - " + table.Name);
            }
            DirectoryInfo di = new DirectoryInfo(DB.GetDirectory());

            string filter = table.Name + ".*.data";

            var datafiles = di.GetFiles(filter);

            Table t = DB.GetTable(table.Name);

            Dictionary<string, Field> cols = t.GetFields();

            Dictionary<string, Value> vals = item.GetValues();

            // A missing field that does not accept NULL throws; a missing nullable field gets the
            // field's default value.
            if (!skipTests)
            {
                //Check if the register contains all non null fields. If it doesn't, we use the default value of that field
                foreach (KeyValuePair<string, Field> pair in cols)
                {
                    if (!vals.ContainsKey(pair.Key))
                    {
                        if (!pair.Value.AcceptsNull())
                        {
                            throw new Exception("Field " + pair.Key + " nao pode ser null");
                        }
                        else
                        {
                            vals.Add(pair.Key, pair.Value.GetDefaultValue()); //Equal to DEFAULT Null in MySQL
                        }
                    }
                }

                //Check if last dataFile is max ("2147483647" = Max Length)
                int maxLen = int.MaxValue; //Max Length Value

                // FileInfo.Length is a long, so this starts a new file once the last one is larger
                // than int.MaxValue bytes. The name comes from the current file count: with one
                // file, "table.0001.data" is created, and the listing is refreshed so the write
                // goes to it.
                if (datafiles[datafiles.Length - 1].Length > maxLen)  //Next file, Seted this file to active
                {
                    var path = System.IO.Path.Combine(DB.GetDirectory(), t.GetName());
                    int count = datafiles.Length;
                    string extensionName = count.ToString("0000");
                    File.Create(path + "." + extensionName + ".data").Close();

                    //Reassign this variable.
                    datafiles = di.GetFiles(filter);
                }
            }


            // Only non-NULL values are stored, so the count written in the header equals the
            // number of directory entries written below.
            int notNullCols = vals.Count;
            foreach (KeyValuePair<string, Value> pair in vals)
            {
                if (pair.Value is ValueNull)
                {
                    notNullCols--;
                }
            }

            // Records are written to the last file in the listing, and seeking to its end makes
            // each write an append.
            using (System.IO.BinaryWriter dataFileWriter = new System.IO.BinaryWriter(datafiles[datafiles.Length - 1].Open(FileMode.Open)))
            {
                dataFileWriter.Seek(0, SeekOrigin.End);
                // Byte offset of the record inside this data file; this is the position that index
                // entries store.
                long registerStartingPosition = dataFileWriter.BaseStream.Position;
                //--
                //Number 1 is the beginning of the Data
                // byte 0 = Active
                dataFileWriter.Write(Convert.ToByte(true));//[Ativo]

                byte[] registerID;
                //Corrigi o item.GetKey = - 1, se to inserindo esse registro, a chave tem de ser a ultima nova (ultima chave do id + 1)

                if (item.GetKey() < 0)
                {
                    var value = t.GetLastKey() + 1;
                    registerID = BitConverter.GetBytes((int)value);
                    t.SetLastKey(value);

                }
                else
                {
                    registerID = BitConverter.GetBytes(item.GetKey());
                    t.SetLastKey((uint)item.GetKey());
                }
                dataFileWriter.Write(registerID);//[ID]
                //--
                byte[] fieldsCount = BitConverter.GetBytes(notNullCols);

                dataFileWriter.Write(fieldsCount);//[Numero de campoes p ler na tabela]
                int offset = 0;
                // The directory is written first, with offsets summing the value lengths: values
                // of 4 and 6 bytes get offsets 0 and 4. The value loop below must visit vals in
                // the same order so each offset points at its value; an unchanged Dictionary
                // enumerates in the same order both times.
                foreach (KeyValuePair<string, Value> pair in vals)
                {
                    if (!(pair.Value is ValueNull))
                    {                  
                        byte positionInTable = cols[pair.Key].GetId(); //Vai me dar a posicao da coluna em vals
                        dataFileWriter.Write(positionInTable);
                        byte[] offs = BitConverter.GetBytes(offset);
                        dataFileWriter.Write(offs);

                        var c = pair.Value.ToByteArray().Length;
                        byte[] blob = BitConverter.GetBytes(c);
                        dataFileWriter.Write(blob);

                        offset += c;

                        //Inserir posicao desse campo no indice (super importante)
                        if (cols[pair.Key].HasIndex())
                        {
                            // Index entries are added while the record is still being written,
                            // each pointing at the record's starting offset.
                            InsertIntoIndex(cols[pair.Key].GetIndex(), pair.Value, Convert.ToUInt32(registerStartingPosition));
                        }
                    }
                }
                foreach (KeyValuePair<string, Value> pair in vals)
                {
                    if (!(pair.Value is ValueNull)) //Only write fields that are not  NULL
                    {
                        byte[] valueBytes = pair.Value.ToByteArray();
                        dataFileWriter.Write(valueBytes);
                    }
                }
                // The new row count and lastKey are saved by rewriting the whole descriptor after
                // each record.
                t.AddRow();
                {
                    string json = JsonConvert.SerializeObject(new TableJsonPattern(t));
                    File.WriteAllText(Path.ChangeExtension(System.IO.Path.Combine(DB.GetDirectory(), t.GetName()), ".desc"), json);
                }
            }

        }

        public static void TruncateTable(TableDesc tDesc)
        {
            TruncateTable(ConvertToTable(tDesc));         
        }

        /// <summary>
        /// Empties a table on disk. Its data files are deleted, its index files cut to zero bytes
        /// and its descriptor reset. Then a fresh "0000" data file is created and LoadDatabase
        /// rebuilds DB from the files. Files are matched by the table name followed by a dot.
        /// </summary>
        public static void TruncateTable (Table t)
        {
            DirectoryInfo di = new DirectoryInfo(DB.GetDirectory());

            string filter = t.GetName() + ".*";

            var files = di.GetFiles(filter);

            //deletar todos arquivos data e truncar arquivos desc e index

            foreach (var file in files)
            {
                switch (file.Extension)
                {
                    case ".desc":
                        string stdJSON = "";
                        // The reader is disposed before File.WriteAllText opens the same file
                        // again.
                        using (StreamReader sr = new StreamReader(file.Open(FileMode.Open)))
                        {
                            var json = sr.ReadToEnd();
                            try
                            {
                                var descriptor = JsonConvert.DeserializeObject<TableJsonPattern>(json);

                                // The descriptor keeps its field definitions while its file list,
                                // lastKey and row counters are reset, so new ids follow on from
                                // lastKey 0. If the JSON does not parse, stdJSON stays empty and
                                // the descriptor is written empty.
                                descriptor.files = new List<JsonFileDesc>();
                                var jod = new JsonFileDesc(1, 0);
                                descriptor.files.Add(jod);
                                descriptor.lastKey = 0;
                                descriptor.rowsCount = 0;
                                descriptor.rowsDeleted = 0;
                                stdJSON = JsonConvert.SerializeObject(descriptor);
                            }
                            catch(Exception e)
                            {
                                Console.WriteLine("Erro ao deserializar " + e.StackTrace);
                            }
                        }
                        File.WriteAllText(file.FullName, stdJSON);
                        break;
                    case ".data":
                        file.Delete();
                        break;
                    case ".index":
                        using (FileStream FStream = file.Open(FileMode.Open))
                        {
                            // The file is kept but empty, the same state CreateIndex leaves, so
                            // later inserts can open it.
                            FStream.SetLength(0);
                        }
                        break;                 
                }
            }

            var filename = Path.Combine(DB.GetDirectory(), t.GetName() + ".0000.data");
            File.Create(filename).Close();
            // Reloading replaces DB, so Table objects obtained before this call no longer belong
            // to it.
            LoadDatabase(DB.Name);

        }
        
        public static void DropTable(TableDesc tDesc)
        {
            // An unknown table throws ArgumentException and no file is touched.
            if (DB.TableExists(tDesc.Name))            
            {
                DropTable(ConvertToTable(tDesc));
            }
            else
            {
                throw new ArgumentException("Tabela " + tDesc.Name + " não existe neste banco de dados.");
            }
        }

        /// <summary>
        /// Deletes every file whose name starts with the table name and a dot, then reloads DB from
        /// disk so the table no longer appears.
        /// </summary>
        public static void DropTable(Table t)
        {

            DirectoryInfo di = new DirectoryInfo(DB.GetDirectory());

            string filter = t.GetName() + ".*";

            var files = di.GetFiles(filter);

            foreach(var file in files)
            {
                file.Delete();
            }
            LoadDatabase(DB.Name);
        }

        public static void DropDatabase(string nome)
        {
            // Deletes the database folder and everything in it; DB is not changed here.
            var di = new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", nome));
            di.Delete(true);
        }
    }
}
