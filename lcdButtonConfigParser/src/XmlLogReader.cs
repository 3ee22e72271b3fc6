/*
 * Holds the parse state that every element and attribute reader shares in static fields: one
 * XmlReader over the file at FilePath, the log messages, and the deferred missing-file records.
 * Instances differ only in LogPath, the location prefix of their messages. The first instance
 * built while no reader exists loads the file, and the get...LogReader methods create children
 * that reuse it. FilePath must be set before that first instance, and clear() must run before
 * another file is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using System.IO;
using lcdButtonConfigParser.Xml.Attributes;
using lcdButtonConfigParser.Xml.Elements;
using lcdButtonConfigParser.Xml.Bitmaps;

namespace lcdButtonConfigParser.Xml
{
    class XmlLogReader
    {
        public static string FilePath { get; set; }
        private static List<string> logList = null;
        /// <summary>
        /// Created lazily by addLogFileNotExists; each record is the file name followed by the
        /// LogPath at the time it was added.
        /// </summary>
        private static List<string[]> noFileLogList = null;

        private static XmlReader reader = null;
        public XmlReader Reader
        {
            get { return XmlLogReader.reader; }
            private set { XmlLogReader.reader = value; }
        }

        public string LogPath { get; private set; }

        /// <summary>
        /// close leaves the static reader set, and a non-null reader makes the constructor skip
        /// loading and keep the old logs. Call this first when reading a new file.
        /// </summary>
        public static void clear()
        {
            FilePath = null;
            logList = null;
            noFileLogList = null;
            reader = null;
        }

        public XmlLogReader()
        {
            LogPath = "";
            // Only when no reader exists does this set up a fresh log list and load the file.
            // Later instances share both, and their LogPath comes from the object initializer in
            // the get...LogReader methods.
            if (reader == null)
            {
                logList = new List<string>();
                if (FilePath == null) throw new NullReferenceException("Pole FileName jest niezainicjowane.");
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.ConformanceLevel = ConformanceLevel.Document;
                settings.IgnoreComments = true;
                settings.IgnoreWhitespace = true;
                settings.CloseInput = true;

                XmlDocument sourceDoc = new XmlDocument();
                // With a null resolver, external resources referenced by the document are not
                // resolved.
                sourceDoc.XmlResolver = null;
                try
                {
                    sourceDoc.Load(FilePath);
                }
                catch (XmlException sourceErr)
                {
                    // A syntax error becomes a log entry with its line and column, and the reader
                    // is still created afterwards.
                    addLog("Błąd w składni pliku " + FilePath + " (linia " + sourceErr.LineNumber + ", kolumna " + sourceErr.LinePosition + ").");
                }
                XmlNodeReader sorceReader = new XmlNodeReader(sourceDoc);
                reader = XmlReader.Create(sorceReader, settings);
            }
        }

        /// <summary>
        /// With CloseInput set, this also closes the wrapped node reader. The static field keeps
        /// the closed reader until clear().
        /// </summary>
        public void close()
        {
            if (reader != null)
                reader.Close();
        }

        /// <summary>
        /// Metoda sprawdza czy istnieją pliki pochodzące z atrybutu Graphicis. Plik musi znajdować się pod ścieżką pliku konfiguracyjnego.
        /// </summary>
        /// <param name="graphicsDict">Klucz to względna ścieżka grafiki w atrubucie, wartość to ImageField</param>
        public void checkGraficsIntegrity(Hashtable graphicsDict, string basePath)
        {
            int bpl = basePath.Length;

            // Each deferred record whose file name is not a key of graphicsDict becomes a log line
            // with its location and basePath\name. Hashtable returns null for an absent key. Keys
            // are relative paths, as in BitmapAssembl.ImageFieldsDict.
            if (noFileLogList != null)
            {
                ImageField bitmap;
                foreach (string[] pare in noFileLogList)
                {
                    bitmap = (ImageField)graphicsDict[pare[0]];
                    if (pare.Length == 2 && bitmap == null)
                        logList.Add(String.Format("{0}: Nie znaleziono pliku \"{1}\\{2}\"", pare[1], basePath, pare[0]));
                    else
                        Console.Write("");
                }
            }
        }

        public void addLogDictKeyFirst()
        {
            logList.Add(LogPath + ": Dany element nie może zawierać tekstu ponieważ ma przypisany atrybut Source");
        }

        public void addLogToManyLangs()
        {
            logList.Add(LogPath + ": Element typu Dictionary może zawierać maksymalnie " + Basic.LANGS_MAX_COUNT + " elementów typu Language");
        }

        public void addLogNameRepeate(string elementName, string attributeName, string attributeValue)
        {
            logList.Add(String.Format(": {0} Powtórzenie obiektu {1}.{2}=\"{3}\"", LogPath, elementName, attributeName, attributeValue));
        }

        public void addLogElementRepeate(Element element)
        {
            logList.Add(LogPath + ": Powtórzenie elementu " + element.ToString());
        }

        /// <summary>
        /// Name "Image" with an empty Value gives Image. Name "Lang" with Value "pl" gives Lang =
        /// "pl". A nameless node gives only the quoted value.
        /// </summary>
        public void addLogElementRepeate()
        {
            string tagName = "";
            if (Reader.Name.Length > 0)
            {
                tagName += Reader.Name;
                if (Reader.Value.Length > 0)
                    tagName += " = ";
            }
            if (Reader.Value.Length > 0)
                tagName += "\"" + Reader.Value + "\"";
            logList.Add(LogPath + ": Powtórzenie elementu " + tagName);
        }

        public void addLogElementRepeate(string name)
        {
            logList.Add(LogPath + ": Powtórzenie elementu " + Reader.Name + "(TextName=\"" + name + "\")");
        }

        public void addLogButtonImageRepeate(string imageType)
        {
            logList.Add(LogPath + ": Powtórzenie elementu Image (ImageType=\"" + imageType + "\")");
        }

        public void addLogUnknownAttribute()
        {
            logList.Add(LogPath + ": Nieznany atrybut: " + Reader.Name + "=\"" + Reader.Value + "\"");
        }

        public void addLogUnknownElement()
        {
            logList.Add(LogPath + ": Nieznany element: " + Reader.Name);
        }

        public void addLogIncorrectAttributeValue()
        {
            logList.Add(LogPath + ": Niepoprawna wartość atrybutu: \"" + Reader.Value + "\"");
        }

        /// <summary>
        /// Not logged at once: the record waits for checkGraficsIntegrity, which knows which
        /// graphics exist.
        /// </summary>
        public void addLogFileNotExists(string filename)
        {
            if (noFileLogList == null)
                noFileLogList = new List<string[]>();
            noFileLogList.Add(new string[] { filename, LogPath } );
        }

        public void addLogBarRangeError(int range)
        {
            logList.Add(String.Format(": {0} Za duża rozpiętość między wartościami atrybutów {1} i {2}. Max {3}, obecnie {4}", LogPath, "Minimum", "Maximum", 128, range));
        }

        public void addLogTooManyElements(string contenerElement, string addingElement, int maxCount)
        {
            logList.Add(String.Format(": {0} Element typu {1} może zawierać maksymalnie {2} elementów typu {3}", LogPath, contenerElement, maxCount, addingElement));
        }

        public void addLogSceneTooMuchWeight()
        {
            logList.Add(String.Format(": {0} Za dużo elementów na scenie", LogPath));
        }

        public void addLogTooMuchBitmaps()
        {
            logList.Add(String.Format(": Za dużo grafik w projekcie", LogPath));
        }

        /// <summary>
        /// Joins the names with ", " and trims the last separator, so {"A", "B"} gives "A, B" with
        /// the plural ending. An empty array logs nothing.
        /// </summary>
        public void addLogMissingAttribute(params string[] missAtts)
        {
            if (missAtts.Length > 0)
            {
                string attributes = "";
                foreach (string att in missAtts)
                {
                    attributes += att + ", ";
                }
                attributes = attributes.Remove(attributes.Length - 2);
                logList.Add(String.Format(": {0} Brak atrybut{1}: {2}", LogPath, ((missAtts.Length > 1) ? ("ów") : ("u")), attributes));
            }
        }

        public void addLogMissingElement(string[] missElems)
        {
            if (missElems.Length > 0)
            {
                string elements = "";
                foreach (string att in missElems)
                {
                    elements += att + ", ";
                }
                elements = elements.Remove(elements.Length - 2);
                logList.Add(LogPath + ": Brak elementu: " + elements);
            }
        }

        public void addLogNotFound(string element, string attributeName, string attributeValue)
        {
            logList.Add(String.Format(": Nie odnaleziono obiektu {0}.{1}=\"{2}\".", element, attributeName, attributeValue ));
        }

        public void addLogExclusionAttributes(string attribute0, string attribute1)
        {
            logList.Add(String.Format(": Element nie może zawierać równocześnie atrybutu {0} i {1}.", attribute0, attribute1));
        }

        public void addLog(string logMessage)
        {
            logList.Add(LogPath + ": " + logMessage);
        }

        /// <summary>
        /// Returns the shared list itself, so messages added later still appear in it.
        /// </summary>
        public List<string> getLogs()
        {
            return logList;
        }

        /// <summary>
        /// A child reader extends LogPath with the name of the shared reader's current node, so it
        /// must be made while the reader is on that node. Path \Dict on element Language gives
        /// \Dict\Language.
        /// </summary>
        public XmlLogReader getElementLogReader()
        {
            return new XmlLogReader() { LogPath = this.LogPath + "\\" + reader.Name };
        }

        /// <summary>
        /// Adds the sibling position: \Scene, element Button and id 2 give \Scene\Button[2].
        /// </summary>
        public XmlLogReader getElementLogReader(int elementId)
        {
            return new XmlLogReader() { LogPath = this.LogPath + "\\" + reader.Name + "[" + elementId + "]" };
        }

        /// <summary>
        /// Used while positioned on an attribute: \Scene\Button[2] and MbBit give
        /// \Scene\Button[2].MbBit.
        /// </summary>
        public XmlLogReader getAttributeLogReader()
        {
            return new XmlLogReader() { LogPath = this.LogPath + "." + reader.Name };
        }
    }
}
