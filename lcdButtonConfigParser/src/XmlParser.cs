/*
 * Compiles an XML panel configuration into an ICF configuration file and an IGF graphics file.
 * read resets the log reader, walks the document until a Project element is parsed, and merges the
 * project's images into an IGF file whose name margeImages returns. checkIntegrity then maps every
 * named scene and graphics set to an index and writes those indices into the elements that refer
 * to them. The pages are encoded and written only if no log entry was recorded; otherwise the
 * merged file is deleted and the log is returned as text. A null result means success.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using lcdButtonConfigParser.Xml.Attributes;
using lcdButtonConfigParser.Xml.Elements;
using lcdButtonConfigParser.Xml.Bitmaps;

namespace lcdButtonConfigParser.Xml
{
    internal class XmlParser
    {
        /// <summary>
        /// Obiekt zawierający wszystkie wczytane elementy
        /// </summary>
        ProjectElement project = null;

        /// <summary>
        /// Flaga, determinująca czy konfiguracja jest systemowa
        /// Konfiguracja systemowa: w momencie jak w niej jest tylko scena "iHMS" i jej grafika posiada mniej niż 100 elementów
        /// </summary>
        public bool isSystemScene { get; private set; }

        /// <summary>
        /// konstruktor
        /// </summary>
        public XmlParser() { isSystemScene = false; }

        /// <summary>
        /// Wczytaj konfigurację z pliku konfiguracji .xml oraz graficznego .png/.igf i zapisz wynik do plików ICF i IGF
        /// </summary>
        /// <param name="serviceFlag">Flaga, czy jest to wgranie grafiki serwisowej</param>
        /// <param name="inputConfigXmlFilename">Plik konfiguracji .xml</param>
        /// <param name="inputGraphicIgfFilename">Plik graficzny .png/.igf</param>
        /// <param name="outputConfigIcfFilename">Plik konfiguracji .icf</param>
        /// <param name="outputGraphicIgfFilename">Plik graficzny .igf</param>
        /// <param name="screenWidth">Szerokość ekranu urządzenia</param>
        /// <param name="screenHeight">Wysokość ekranu urządzenia</param>
        /// <param name="screenBitmapsDirectory">Ścieżka do miejsca zapisu podglądu obrazów</param>
        /// <returns></returns>
        public string read(bool serviceFlag,
                            string inputConfigXmlFilename,
                            string inputGraphicIgfFilename,
                            string outputConfigIcfFilename,
                            string outputGraphicIgfFilename,
                            int screenWidth,
                            int screenHeight,
                            string screenBitmapsDirectory)
        {
            // Reset on every call so that a previous run on the same parser cannot leave the flag
            // set.
            isSystemScene = false;

            // konstrukcja odpowiedzi w przypadku braku błędów
            string logString = null;

            // inicjalizacja logreader
            XmlLogReader.clear();
            // clear and FilePath are called on the type, not on an instance, so they run before
            // the reader is created from that path.
            XmlLogReader.FilePath = inputConfigXmlFilename;
            XmlLogReader logReader = new XmlLogReader();

            // wczytaj elementy
            while (!logReader.Reader.EOF)
            {
                // Nodes are skipped one Read at a time until a Project element is reached, and its
                // parser consumes the whole element. Because project is reassigned, a second
                // Project element would replace the first.
                switch (logReader.Reader.Name)
                {
                    case "Project":
                        project = new ProjectElement(logReader.getElementLogReader());
                        break;
                    default:
                        logReader.Reader.Read();
                        break;
                }
            }

            // wczytaj i przygotuj grafikę
            string fileIgfName = null;
            BitmapAssembl bitmapAssembl = null;
            if (project != null)
            {
                // The system-scene case needs the service flag, exactly one scene whose name is
                // "ihms" in any letter case, and at most 100 bar graphics. For example, a single
                // scene "IHMS" with 100 bar graphics qualifies, but one with 101 does not.
                if ((serviceFlag == true) && (project.ElemScenes.Count == 1) && (project.ElemScenes[0].AttrName.ToLower().Equals("ihms")) && (project.ElemBarGraphics.ElemGraphics.Count <= 100))
                {
                    this.isSystemScene = true;
                }

                bitmapAssembl = new BitmapAssembl();
                // A null file name is logged as too many bitmaps. Checking still continues so that
                // all errors are reported together.
                fileIgfName = bitmapAssembl.margeImages(this.isSystemScene, project.AttrGraphics, inputGraphicIgfFilename, screenWidth, screenHeight, screenBitmapsDirectory);
                if (fileIgfName == null)
                    logReader.addLogTooMuchBitmaps();

                // sprawdż poprawność wartości kluczy
                if (project != null)
                    checkIntegrity(logReader);

                // porówanie obrazów w ICF z obrazami w IGF
                logReader.checkGraficsIntegrity(bitmapAssembl.ImageFieldsDict, project.AttrGraphics);
            }

            // jeżli wystąpiły jakieś błędy
            if (logReader.getLogs().Count > 0)
            {
                // The merged graphics file is discarded on any error. If none was produced, the
                // empty catch absorbs the failed delete.
                try { File.Delete(fileIgfName); }
                catch { }

                logString = "Kompilacja zakończone NIEPOWODZENIEM!";
                logString += String.Format("\r\n\nIlość błędów: {0}", logReader.getLogs().Count);
                // Log lines are numbered from 1 after a header that gives the error count.
                int num = 1;
                foreach (string logText in logReader.getLogs())
                {
                    logString += String.Format("\r\n{0}. {1}", num++, logText);
                }
            }
            // brak błędów, zapisz wyniki
            else
            {
                // messArr is indexed by page number; a null entry is a page with nothing to write.
                List<SaveMessage>[] messArr = project.ToBytesPages(this.isSystemScene, bitmapAssembl.ImageFieldsDict);

                // zapis do ICF
                BinaryWriter bw = null;
                try
                {
                    bw = new BinaryWriter(new FileStream(outputConfigIcfFilename, FileMode.Create));

                    // full counts the non-null pages and is capped so it fits the one-byte page
                    // count. With 3 non-null entries out of 10 it is 3.
                    int full = 0;
                    foreach (List<SaveMessage> mess in messArr)
                        if (mess != null)
                            full++;
                    if (full > 255)
                        full = 255;

                    // nagłówek
                    bw.Write(new char[] { 'I', 'C', 'F' });

                    // wersja
                    bw.Write((byte)0x01);

                    // ilość stron
                    bw.Write((byte)full);

                    // metadane stron
                    int max = Basic.PAGE_MAX_COUNT;
                    // Each written page is laid out as one byte for the page index, a four-byte
                    // message count, and then each message as a length byte followed by its data.
                    // Pages at index Basic.PAGE_MAX_COUNT or higher are not written.
                    for (int i = 0; i < messArr.Length && i < max; i++)
                    {
                        if (messArr[i] != null)
                        {
                            bw.Write((byte)i);
                            bw.Write((uint)messArr[i].Count(m => m.Data.Length <= 255));
                            foreach (SaveMessage mess in messArr[i])
                            {
                                // A message longer than 255 bytes is skipped and left out of the
                                // count written above.
                                if (mess.Data.Length <= 255)
                                {
                                    bw.Write((byte)mess.Data.Length);
                                    bw.Write(mess.Data);
                                }
                            }
                        }
                    }

                    bw.Close();
                }
                catch
                {
                    // The file is released even after a failed write; a null writer or a failing
                    // Close is absorbed by the empty catch.
                    try { bw.Close(); }
                    catch { }
                    // If the IGF step below also fails, its message replaces this one, so only the
                    // last write error is returned.
                    logString = String.Format("Błąd podczas zapisu pliku \"{0}\"", outputConfigIcfFilename);
                }

                // zapis IGF
                try
                {
                    // File.Move does not overwrite an existing file, so any earlier output is
                    // deleted first. A failed move leaves the merged file under its original name.
                    if (File.Exists(outputGraphicIgfFilename))
                        File.Delete(outputGraphicIgfFilename);
                    File.Move(fileIgfName, outputGraphicIgfFilename);
                }
                catch
                {
                    logString = String.Format("Błąd podczas zapisu pliku \"{0}\"", outputGraphicIgfFilename);
                }
            }

            // zwolnij zasoby
            if (logReader != null)
                logReader.close();

            // zwróć status
            return logString;
        }

        /// <summary>
        /// Sprawdź poprawność wartości kluczy
        /// Wykonywane po załadowaniu wszystkich elementów
        /// </summary>
        /// <param name="logReader"></param>
        private void checkIntegrity(XmlLogReader logReader)
        {
            int counterIndex = 0;
            int counterIndexN = 0;
            int counterIndexS = 0;
            int counterIndexB = 0;

            // Names are mapped to indices in declaration order. Duplicates are skipped so the
            // indices stay consecutive: scenes A, B, A, C give A=0, B=1, C=2 and one repeat log
            // for A.
            Hashtable hashtableScenes = new Hashtable();
            Hashtable hashtableGraphicsNumbers = new Hashtable();
            Hashtable hashtableGraphicsStates = new Hashtable();
            Hashtable hashtableGraphicsBars = new Hashtable();

            foreach (SceneElement scene in project.ElemScenes)
            {
                // sprawdź unikalność nazwy sceny
                if (hashtableScenes.Contains(scene.AttrName))
                    logReader.addLogNameRepeate("Project", "Scene", scene.AttrName);
                else
                    hashtableScenes.Add(scene.AttrName, counterIndex++);

                // zlicz elementy sceny
                counterIndexN += scene.ElemNumbers.Count;
                counterIndexS += scene.ElemStates.Count;
                counterIndexB += scene.ElemBars.Count;
            }

            counterIndex = 0;
            foreach (NumberGraphicsElement graph in project.ElemNumberGraphics.ElemGraphics)
            {
                if (hashtableGraphicsNumbers.Contains(graph.AttrName))
                    logReader.addLogNameRepeate("NumberGraphicsSet", "NumberGraphics", graph.AttrName);
                else
                    hashtableGraphicsNumbers.Add(graph.AttrName, counterIndex++);
            }

            counterIndex = 0;
            foreach (StateGraphicsElement graph in project.ElemStateGraphics.ElemGraphics)
            {
                if (hashtableGraphicsStates.Contains(graph.AttrName))
                    logReader.addLogNameRepeate("StateGraphicsSet", "StateGraphics", graph.AttrName);
                else
                    hashtableGraphicsStates.Add(graph.AttrName, counterIndex++);
            }

            counterIndex = 0;
            foreach (BarGraphicsElement graph in project.ElemBarGraphics.ElemGraphics)
            {
                if (hashtableGraphicsBars.Contains(graph.AttrName))
                    logReader.addLogNameRepeate("BarGraphicsSet", "BarGraphics", graph.AttrName);
                else
                    hashtableGraphicsBars.Add(graph.AttrName, counterIndex++);
            }

            // This second pass runs after all maps are complete, so a button may target a scene
            // declared later in the file. Each reference is looked up by name; an unknown name is
            // logged and its target id is left as it was.
            foreach (SceneElement scene in project.ElemScenes)
            {
                foreach (ButtonElement but in scene.ElemButtons)
                {
                    // Only SceneButtonElement buttons carry a scene reference. The type test is an
                    // exact match, so a subclass would not pass it.
                    if (but.ElemButtonType != null && but.ElemButtonType.GetType().Equals(typeof(SceneButtonElement)))
                    {
                        object oIndex;
                        oIndex = hashtableScenes[((SceneButtonElement)but.ElemButtonType).AttrSceneTarget];
                        if (oIndex == null)
                            logReader.addLogNotFound("Scene", "SceneName", ((SceneButtonElement)but.ElemButtonType).AttrSceneTarget);
                        else
                            ((SceneButtonElement)but.ElemButtonType).AttrSceneTargetId = oIndex;
                    }
                }

                // Numbers, states and bars each resolve their graphics name against their own
                // set's map only. A state that names a number graphic is therefore reported as not
                // found.
                foreach (NumberElement number in scene.ElemNumbers)
                {
                    object oIndex;
                    oIndex = hashtableGraphicsNumbers[number.AttrGraphics];
                    if (oIndex == null)
                        logReader.addLogNotFound("NumberGraphics", "Name", number.AttrGraphics);
                    else
                        number.AttrGraphicstId = oIndex;
                }

                foreach (StateElement state in scene.ElemStates)
                {
                    object oIndex;
                    oIndex = hashtableGraphicsStates[state.AttrGraphics];
                    if (oIndex == null)
                        logReader.addLogNotFound("StateGraphics", "Name", state.AttrGraphics);
                    else
                        state.AttrGraphicstId = oIndex;
                }

                foreach (BarElement bar in scene.ElemBars)
                {
                    object oIndex;
                    oIndex = hashtableGraphicsBars[bar.AttrGraphics];
                    if (oIndex == null)
                        logReader.addLogNotFound("BarGraphics", "Name", bar.AttrGraphics);
                    else
                        bar.AttrGraphicstId = oIndex;
                }
            }

            // jeżeli główny element został wykorzystany (nie "")
            if ((project.ElemWakeUp != null) && (project.ElemWakeUp.AttrSceneTarget != null))
            {
                // WakeUp is resolved last against the same scene map. The early return after
                // logging only skips the id assignment.
                object oIndex;
                oIndex = hashtableScenes[project.ElemWakeUp.AttrSceneTarget];
                if (oIndex == null)
                {
                    logReader.addLogNotFound("Scene", "SceneName", project.ElemWakeUp.AttrSceneTarget);
                    return;
                }
                project.ElemWakeUp.AttrSceneTargetId = oIndex;
            }
        }
    }
}
