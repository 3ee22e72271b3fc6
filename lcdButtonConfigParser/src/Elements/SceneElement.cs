/*
 * Turns one Scene element into device messages. Parsing collects bars, states, numbers, labels,
 * images and buttons into separate lists and accepts each element only while a running weight
 * total stays within the scene limit. ToMessBytes reorders the buttons and then emits an info
 * block, a control block, a graphics block and one text block per language. Each block is split
 * into SaveMessage objects under the scene id ORed with a page address. The button order it sets
 * is shared by all of these blocks and stays on the object afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using lcdButtonConfigParser.Xml.Attributes;
using lcdButtonConfigParser.Xml.Bitmaps;

namespace lcdButtonConfigParser.Xml.Elements
{
    internal class SceneElement : Element
    {
        public string AttrName { get; private set; }
        public string AttrBackground { get; private set; }
        public List<ButtonElement> ElemButtons { get; private set; }
        public List<ImageElement> ElemImages { get; private set; }
        public List<LabelElement> ElemLabels { get; private set; }
        public List<NumberElement> ElemNumbers { get; private set; }
        public List<StateElement> ElemStates { get; private set; }
        public List<BarElement> ElemBars { get; private set; }

        public SceneElement(XmlLogReader logReader)
        {
            buildObject(logReader);
        }

        /// <summary>
        /// Zamień dany element na wiadomości w formie zbiorów bajtów z unikalnym kluczem
        /// </summary>
        public List<SaveMessage> ToMessBytes(DictionaryElement dict, uint sceneId, Hashtable imagesDict, string graphicsBase)
        {
            // wiadomość i bufor wiadomości danych
            List<byte> list, data;

            // stwórz uporządkowane zespoły
            List<SaveMessage> mess = new List<SaveMessage>();

            // stwórz posortowaną listę wszystkich przycisków
            // używane przez logikę UI do przekazania zdarzenia do odpowiedniego obrazu
            List<ButtonElement> sortElemButtons = new List<ButtonElement>();

            // najpierw przednie dotykowe klawisze (w kolejności tpIDs)
            for (int i = 0; i < ElemButtons.Count; i++)
                if (ElemButtons[i].ElemButtonType.GetType() == typeof(PassButtonElement))
                    sortElemButtons.Add(ElemButtons[i]);

            // a później wszystkie pozostałe klawisze (w dowolnej kolejności)
            for (int i = 0; i < ElemButtons.Count; i++)
                if (ElemButtons[i].ElemButtonType.GetType() != typeof(PassButtonElement))
                    sortElemButtons.Add(ElemButtons[i]);

            // przepisz odpowiednią kolejność
            ElemButtons = sortElemButtons;

            // stwórz wszystkie elementy sceny (poza BackgroundId)
            list = new List<byte>();
            // ElemButtons has just been replaced by the sorted list: PassButtonElement buttons
            // first in file order, then the rest in file order. Six one-byte counts open the info
            // block, in the order images, labels, bars, states, numbers, buttons. Each count is
            // cast to byte, so only its low eight bits are kept.
            list.AddRange(new byte[] { (byte)ElemImages.Count, (byte)ElemLabels.Count, (byte)ElemBars.Count, (byte)ElemStates.Count, (byte)ElemNumbers.Count, (byte)ElemButtons.Count });

            // dodaj obraz tła
            list.AddRange(Utils.imageBlankToBytes((ImageField)imagesDict[AttrBackground]));

            // dodaj długości etykiet
            int cntr = 0;
            // The length table has a fixed 63 bytes: one byte per label, then one per button, with
            // unused bytes left zero. For example, 3 labels and 2 buttons fill bytes 0 to 4 and
            // leave 58 zeros.
            byte[] bufHexBytes = new byte[63];
            {
                for (int i = 0; i < ElemLabels.Count; i++)
                {
                    int maxlen = 0;
                    // The stored length is the longest translation of the label's key across all
                    // languages. A language that lacks the key returns null from its Hashtable and
                    // is ignored, and a label with no key gets 0.
                    foreach (LanguageElement lang in dict.LangsList)
                    {
                        if (ElemLabels[i].AttrDictKey == null)
                            continue;
                        string content = (string)lang.ElemTextLang[ElemLabels[i].AttrDictKey];
                        if ((content != null) && (content.Length > maxlen))
                            maxlen = content.Length;
                    }

                    // Label lengths are capped at 50 characters. Translations of 12, 18 and 72
                    // characters give 50, while translations of 12 and 18 give 18.
                    if (maxlen > 50)
                        maxlen = 50;

                    bufHexBytes[cntr++] = (byte)maxlen;
                }
            }

            for (int i = 0; i < ElemButtons.Count; i++)
            {
                int maxlen = 0;
                foreach (LanguageElement lang in dict.LangsList)
                {
                    // A button counts only when it has a label with a dictionary key; otherwise
                    // its entry stays 0. Button lengths are capped at 30 instead of 50.
                    if ((ElemButtons[i].ElemLabel != null) && (ElemButtons[i].ElemLabel.AttrDictKey != null))
                    {
                        string content = (string)lang.ElemTextLang[ElemButtons[i].ElemLabel.AttrDictKey];
                        if ((content != null) && (content.Length > maxlen))
                            maxlen = content.Length;
                    }
                }

                if (maxlen > 30)
                    maxlen = 30;

                bufHexBytes[cntr++] = (byte)maxlen;
            }

            list.AddRange(bufHexBytes);

            // dodaj do wiadomości z ilościami elementów
            mess.AddRange(SaveMessage.getObjects(sceneId | Page.INFO_ADDRESS, Utils.appendCrc(list.ToArray())));

            // wszystkie elementy
            data = new List<byte>();

            // dodaj paski postępu
            foreach (BarElement bars in ElemBars)
            {
                // Each control structure carries its own CRC. The whole concatenation of bars,
                // states, numbers and then buttons in sorted order gets one more CRC before it is
                // split into messages.
                list = new List<byte>(bars.ToBytes());
                data.AddRange(Utils.appendCrc(list.ToArray()));
            }

            // dodaj stany
            foreach (StateElement states in ElemStates)
            {
                list = new List<byte>(states.ToBytes());
                data.AddRange(Utils.appendCrc(list.ToArray()));
            }

            // dodaj liczby
            foreach (NumberElement numbers in ElemNumbers)
            {
                list = new List<byte>(numbers.ToBytes());
                data.AddRange(Utils.appendCrc(list.ToArray()));
            }

            // dodaj klawisze
            foreach (ButtonElement buttons in ElemButtons)
            {
                list = new List<byte>(buttons.ToBytes());
                data.AddRange(Utils.appendCrc(list.ToArray()));
            }

            // dodaj do wiadomości z ich struktur
            mess.AddRange(SaveMessage.getObjects(sceneId | Page.CONTROL_ADDRESS, Utils.appendCrc(data.ToArray())));

            // wszystkie elementy
            data = new List<byte>();

            // dodaj obrazy statyczne
            foreach (ImageElement images in ElemImages)
                data.AddRange(Utils.appendCrc(Utils.imageFullToBytes((ImageField)imagesDict[images.AttrSource], images.AttrMargin)));

            // dodaj przyciski dynamiczny (wyszłączony i włączony)
            foreach (ButtonElement buttons in ElemButtons)
            {
                // Each button contributes its off image and then its on image. Both are looked up
                // by source name in imagesDict, and each is followed by a CRC. Unlike the control
                // block, the graphics block gets no outer CRC. The static images before the
                // buttons are encoded in full together with their margin.
                data.AddRange(Utils.appendCrc(Utils.imageBlankToBytes((ImageField)imagesDict[buttons.ElemImageOff.AttrSource])));
                data.AddRange(Utils.appendCrc(Utils.imageBlankToBytes((ImageField)imagesDict[buttons.ElemImageOn.AttrSource])));
            }

            // dodaj do wiadomości z ich obrazami
            mess.AddRange(SaveMessage.getObjects(sceneId | Page.GRAPH_ADDRESS, data.ToArray()));

            // wszystkie słowniki
            uint[] ids = { Page.TEXT_LANG0_ADDRESS, Page.TEXT_LANG1_ADDRESS, Page.TEXT_LANG2_ADDRESS, Page.TEXT_LANG3_ADDRESS,
                            Page.TEXT_LANG4_ADDRESS, Page.TEXT_LANG5_ADDRESS, Page.TEXT_LANG6_ADDRESS, Page.TEXT_LANG7_ADDRESS };
            {
                // Builds one text block per language, addressed through ids[i], so the order of
                // languages in the dictionary decides which of the eight text pages each language
                // goes to. Each entry is a label or button text followed by its CRC, labels first
                // and buttons in the sorted order.
                for (int i = 0; i < dict.LangsList.Count; i++)
                {
                    data = new List<byte>();
                    foreach (LabelElement lab in ElemLabels)
                    {
                        data.AddRange(Utils.appendCrc(Utils.txtToData(dict.LangsList[i], lab)));
                    }

                    foreach (ButtonElement but in ElemButtons)
                    {
                        data.AddRange(Utils.appendCrc(Utils.txtToData(dict.LangsList[i], but.ElemLabel)));
                    }

                    mess.AddRange(SaveMessage.getObjects(sceneId | ids[i], data.ToArray()));
                }
            }

            return mess;
        }

        public override string ToString()
        {
            return SceneTag;
        }

        /// <summary>
        /// Every child is parsed even when it is rejected, so the reader always moves past it and
        /// parsing continues with the next sibling.
        /// </summary>
        private void buildObject(XmlLogReader logReader)
        {
            int depth = logReader.Reader.Depth;
            readAttributes(logReader);

            // elBytes is the running weight of accepted elements. A rejected element adds nothing,
            // so a lighter element later in the scene may still fit after a heavier one was
            // refused and logged.
            int elBytes = 0;
            ElemButtons = new List<ButtonElement>();
            ElemImages = new List<ImageElement>();
            ElemLabels = new List<LabelElement>();
            ElemNumbers = new List<NumberElement>();
            ElemStates = new List<StateElement>();
            ElemBars = new List<BarElement>();

            logReader.Reader.Read();
            // The loop ends at the scene's end tag, or at once for a self-closing scene.
            while (logReader.Reader.Depth > depth)
            {
                switch (logReader.Reader.Name)
                {
                    case BarTag:
                        // The index handed to the child reader is the number of bars accepted so
                        // far, so a refused bar shares its index with the next accepted one.
                        BarElement bar = new BarElement(logReader.getElementLogReader(ElemBars.Count));
                        // 4 bajty na jeden pasek
                        if ((elBytes + Basic.BAR_WEIGHT) > Basic.SCENE_MAX_WEIGHT)
                            logReader.addLogSceneTooMuchWeight();
                        else
                        {
                            elBytes += Basic.BAR_WEIGHT;
                            ElemBars.Add(bar);
                        }
                        break;

                    case StateTag:
                        StateElement state = new StateElement(logReader.getElementLogReader(ElemStates.Count));
                        // 2 bajty na jeden stan
                        if ((elBytes + Basic.STATE_WEIGHT) > Basic.SCENE_MAX_WEIGHT)
                            logReader.addLogSceneTooMuchWeight();
                        else
                        {
                            elBytes += Basic.STATE_WEIGHT;
                            ElemStates.Add(state);
                        }
                        break;

                    case NumberTag:
                        NumberElement number = new NumberElement(logReader.getElementLogReader(ElemNumbers.Count));
                        // 4 bajty na jedną liczbę
                        if ((elBytes + Basic.NUMBER_WEIGHT) > Basic.SCENE_MAX_WEIGHT)
                            logReader.addLogSceneTooMuchWeight();
                        else
                        {
                            elBytes += Basic.NUMBER_WEIGHT;
                            ElemNumbers.Add(number);
                        }
                        break;

                    case LabelTag:
                        LabelElement label = new LabelElement(logReader.getElementLogReader(ElemLabels.Count));
                        // 4 bajty na jedną etykietę
                        if ((elBytes + Basic.LABEL_WEIGHT) > Basic.SCENE_MAX_WEIGHT)
                            logReader.addLogSceneTooMuchWeight();
                        else
                        {
                            elBytes += Basic.LABEL_WEIGHT;
                            ElemLabels.Add(label);
                        }
                        break;

                    case ImageTag:
                        ImageElement image = new ImageElement(logReader.getElementLogReader(ElemImages.Count));
                        // 1 bajt na jeden obrazek
                        if ((elBytes + Basic.IMAGE_WEIGHT) > Basic.SCENE_MAX_WEIGHT)
                            logReader.addLogSceneTooMuchWeight();
                        else
                        {
                            elBytes += Basic.IMAGE_WEIGHT;
                            ElemImages.Add(image);
                        }
                        break;

                    case ButtonTag:
                        ButtonElement button = new ButtonElement(logReader.getElementLogReader(ElemButtons.Count));
                        // 4 bajty na jeden przycisk
                        if ((elBytes + Basic.BUTTON_WEIGHT) > Basic.SCENE_MAX_WEIGHT)
                            logReader.addLogSceneTooMuchWeight();
                        else
                        {
                            elBytes += Basic.BUTTON_WEIGHT;
                            ElemButtons.Add(button);
                        }
                        break;

                    // Unknown children are logged and the reader moves one node forward.
                    default: logReader.addLogUnknownElement(); logReader.Reader.Read(); break;
                }
            }

            if (logReader.Reader.NodeType == XmlNodeType.EndElement && logReader.Reader.Name == SceneTag)
                logReader.Reader.Read();
        }

        private void readAttributes(XmlLogReader logReader)
        {
            while (logReader.Reader.MoveToNextAttribute())
            {
                switch (logReader.Reader.Name)
                {
                    case "SceneName": AttrName = logReader.Reader.Value; break;
                    case "Background": AttrBackground = logReader.Reader.Value; break;
                    default: logReader.addLogUnknownAttribute(); break;
                }
            }

            var lstMissAttr = new List<string>();

            // A missing SceneName is logged and replaced by an empty string, so the property is
            // never null when the parser uses it as a lookup key.
            if (AttrName == null)
            {
                lstMissAttr.Add("SceneName");
                AttrName = "";
            }

            // AttrBackground is the key ToMessBytes uses in imagesDict for the scene's background
            // image.
            if (AttrBackground == null)
                AttrBackground = "";
            else
            {
                logReader.addLogFileNotExists(AttrBackground);
            }

            if (lstMissAttr.Count > 0)
                logReader.addLogMissingAttribute(lstMissAttr.ToArray());
        }
    }
}
