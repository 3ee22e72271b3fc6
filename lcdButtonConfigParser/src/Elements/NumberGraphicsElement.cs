/*
 * Reads a NumberGraphics element whose attributes give the image identifiers for digits 0–9, an
 * empty position, minus and plus. It later turns those images into save messages. The constructor
 * creates the 13-slot AttrGraphics array before buildObject, so that readAttributes can put each
 * attribute into its fixed slot. Child elements are logged and skipped. ToMessBytes looks up each
 * slot's identifier in the image table, appends a CRC to that image's bytes and joins them in slot
 * order. It then hands the result to SaveMessage.getObjects at the given start address.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using lcdButtonConfigParser.Xml.Bitmaps;

namespace lcdButtonConfigParser.Xml.Elements
{
    /// <summary>
    /// element: NumberGraphics
    /// przechowuje zestaw grafik rejestru liczbowego
    /// </summary>
    class NumberGraphicsElement : Element
    {
        public String AttrName { get; private set; }
        public String[] AttrGraphics { get; private set; }


        /// <summary>
        /// konstruktor na podstawie dokumentu
        /// </summary>
        /// <param name="logReader">reader i logi</param>
        public NumberGraphicsElement(XmlLogReader logReader)
        {
            // The slot order is fixed: 0–9 for the digits, 10 for Empty, 11 for Minus, 12 for
            // Plus. The array must exist before buildObject writes into it.
            AttrGraphics = new String[Basic.NUM_GRAPHICS_COUNT + Basic.NUM_GRAPHICS_EXTRA_COUNT];
            buildObject(logReader);
        }


        /// <summary>
        /// zwraca obiekty wiadomości
        /// </summary>
        /// <param name="imagesDict">słownik do konwersji</param>
        /// <param name="graphicsBase">baza identyfikatorów</param>
        /// <param name="startAddress">adres zapisu</param>
        /// <returns>wiadomości</returns>
        public List<SaveMessage> ToMessBytes(Hashtable imagesDict, String graphicsBase, UInt32 startAddress)
        {
            List<SaveMessage> list = new List<SaveMessage>();
            List<Byte> body = new List<Byte>();
            // Every one of the 13 slots is looked up, including slots set to an empty string
            // because their attribute was absent. The order follows the attribute-to-slot mapping
            // in readAttributes.
            foreach (String id in AttrGraphics) 
                body.AddRange(Utils.appendCrc(Utils.imageBlankToBytes((ImageField)imagesDict[id])));

            // All images, each followed by its CRC, are passed as one byte array together with
            // startAddress.
            list.AddRange(SaveMessage.getObjects(startAddress, body.ToArray()));
            return list;
        }


        /// <summary>
        /// zwraca tag elementu
        /// </summary>
        /// <returns>tag</returns>
        public override String ToString()
        { return NumberGraphicsTag; }

        /// <summary>
        /// odczytuje właściwości elementu
        /// </summary>
        /// <param name="logReader">log</param>
        private void buildObject(XmlLogReader logReader)
        {
            int current_depth = logReader.Reader.Depth;
            readAttributes(logReader);
            logReader.Reader.Read();
            // NumberGraphics takes no child elements, so each node inside is logged and skipped
            // until the reader returns to the start tag's depth.
            while (logReader.Reader.Depth > current_depth)
            {
                logReader.addLogUnknownElement();
                logReader.Reader.Read();
            }
            if (logReader.Reader.NodeType == XmlNodeType.EndElement && logReader.Reader.Name == NumberGraphicsTag)
                logReader.Reader.Read();
        }

        /// <summary>
        /// odczytuje zawartość tagu
        /// </summary>
        /// <param name="logReader">log</param>
        private void readAttributes(XmlLogReader logReader)
        {
            while (logReader.Reader.MoveToNextAttribute())
            {
                switch (logReader.Reader.Name)
                {
                    case "Name": { AttrName = logReader.Reader.Value; break; }
                    case "Digit0": { AttrGraphics[0] = logReader.Reader.Value; break; }
                    case "Digit1": { AttrGraphics[1] = logReader.Reader.Value; break; }
                    case "Digit2": { AttrGraphics[2] = logReader.Reader.Value; break; }
                    case "Digit3": { AttrGraphics[3] = logReader.Reader.Value; break; }
                    case "Digit4": { AttrGraphics[4] = logReader.Reader.Value; break; }
                    case "Digit5": { AttrGraphics[5] = logReader.Reader.Value; break; }
                    case "Digit6": { AttrGraphics[6] = logReader.Reader.Value; break; }
                    case "Digit7": { AttrGraphics[7] = logReader.Reader.Value; break; }
                    case "Digit8": { AttrGraphics[8] = logReader.Reader.Value; break; }
                    case "Digit9": { AttrGraphics[9] = logReader.Reader.Value; break; }
                    // Empty, Minus and Plus go to slots 10, 11 and 12, after the ten digits.
                    case "Empty": { AttrGraphics[10] = logReader.Reader.Value; break; }
                    case "Minus": { AttrGraphics[11] = logReader.Reader.Value; break; }
                    case "Plus": { AttrGraphics[12] = logReader.Reader.Value; break; }
                    default: { logReader.addLogUnknownAttribute(); break; }
                }
            }

            List<String> missingAttr = new List<String>();
            if (AttrName == null)
            {
                // Name defaults to an empty string, so later code never sees null.
                missingAttr.Add("Name"); AttrName = "";
            }

            // names follows the slot order, so index i gives the attribute name of slot i.
            String[] names = { "Digit0", "Digit1", "Digit2", "Digit3", "Digit4", "Digit5", "Digit6", "Digit7", "Digit8", "Digit9", "Empty", "Minus", "Plus" };
            for (int i = 0; i < AttrGraphics.Length; i++)
            {
                if (AttrGraphics[i] == null)
                {
                    // Only slots below NUM_GRAPHICS_COUNT (0 to 10) are required. A missing Minus
                    // or Plus becomes an empty string and is not reported.
                    if (i < Basic.NUM_GRAPHICS_COUNT) missingAttr.Add(names[i]);
                    AttrGraphics[i] = "";
                }
                else
                {
                    // Each identifier that was given is passed to addLogFileNotExists, and that
                    // method decides whether anything is logged.
                    logReader.addLogFileNotExists(AttrGraphics[i]);
                }
            }

            // All missing names are reported in one call; for example, a missing Name and Digit3
            // give the array Name, Digit3.
            if (missingAttr.Count > 0) logReader.addLogMissingAttribute(missingAttr.ToArray());
        }
    }
}
