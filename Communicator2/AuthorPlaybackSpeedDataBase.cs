/*
 * Persists a playback speed per author ID in a UTF-8 text file that acts as an append-only log of
 * "authorId speed" lines. The constructor replays the log into a Hashtable, where later lines
 * override earlier ones. It then compacts the file when it holds far more lines than authors.
 * setSpeedForAuthor appends a line only when the stored value changes, and getSpeedForAuthor reads
 * only the table.
 */
using System;
using System.Collections;
using System.IO;

namespace Communicator2
{
    internal class AuthorPlaybackSpeedDataBase
    {
        private string fileName_;
        private Hashtable authorId2speed_ = new Hashtable();
        
        public AuthorPlaybackSpeedDataBase(string fileName)
        {
            fileName_ = fileName;
            if (File.Exists(fileName))
            {
                try
                {
                    int lineCount = 0;
                    using (TextReader reader = new StreamReader(new FileStream(fileName, FileMode.Open, FileAccess.Read), System.Text.Encoding.UTF8))
                    {
                        for (;;)
                        {
                            string line = reader.ReadLine();
                            if (line == null)
                                break;
                            // Splitting at the last space lets author IDs contain spaces. Lines
                            // without any space are skipped and not counted.
                            int spc = line.LastIndexOf(' ');
                            if (spc != -1)
                            {
                                float val = float.Parse(line.Substring(spc+1));
                                string authorId = line.Substring(0, spc);
                                authorId2speed_[authorId] = val;
                                lineCount++;
                            }
                        }
                    }
                    // Compacts only above 1000 lines and when lines exceed three times the
                    // distinct authors. For example, 1200 lines for 300 authors (1200 > 900)
                    // triggers a rewrite, while 1200 lines for 500 authors does not.
                    if (lineCount > 1000 && lineCount > authorId2speed_.Count*3)
                    {
                        // Compact the data base by rewriting it.
                        using (TextWriter writer = new StreamWriter(new FileStream(fileName, FileMode.Create, FileAccess.Write), System.Text.Encoding.UTF8))
                        {
                            foreach (string authorId in authorId2speed_.Keys)
                            {
                                writer.WriteLine(authorId + " " + authorId2speed_[authorId]);
                            }
                        }                                
                    }
                }
                catch (Exception exc)
                {
                    // Any read or rewrite failure, such as an unparsable number, deletes the whole
                    // file. Entries loaded before the failure stay in memory.
                    Logging.writeLogLine(exc);
                    File.Delete(fileName);
                }
            }
        }
        
        public float getSpeedForAuthor(string authorId)
        {
            // Unknown authors get 1.1.
            if (!authorId2speed_.Contains(authorId))
                return 1.1f;
            return (float)authorId2speed_[authorId];
        }

        public void setSpeedForAuthor(string authorId, float speed)
        {
            // A newline in the ID would split its record across two lines, so such IDs are neither
            // stored nor written.
            if (authorId.Contains("\n"))
                return;
            // Unchanged values are not appended again, which keeps the log from growing on
            // repeated saves.
            if (authorId2speed_.Contains(authorId) && speed == (float)authorId2speed_[authorId])
                return;
            authorId2speed_[authorId] = speed;
            try
            {
                using (TextWriter writer = new StreamWriter(new FileStream(fileName_, FileMode.Append, FileAccess.Write), System.Text.Encoding.UTF8))
                {
                    writer.WriteLine(authorId + " " + speed);
                }
            }
            catch (Exception exc)
            {
                // Write failures are only logged, and the new speed still holds in memory.
                Logging.writeLogLine(exc);
            }
        }

        
    }
}
