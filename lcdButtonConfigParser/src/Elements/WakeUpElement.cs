/*
 * Reads a WakeUp element from the shared reader and turns it into a fixed-layout byte record.
 * SceneTarget is kept as raw text and gets a numeric id only when something assigns
 * AttrSceneTargetId, which returns null until then. LightScene is limited to 0 through 15, and up
 * to Basic.REG_VAL_ARRAY_MAX_SIZE RegisterValue children are collected.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using lcdButtonConfigParser.Xml.Attributes;

namespace lcdButtonConfigParser.Xml.Elements
{
    class WakeUpElement : Element
    {
        /// <summary>Pole przchowuje id sceny którą zbudzi ten komunikat. Ważne jest to przy generowaniu
        /// aplikacji MMI i pliku config_mb.c. Nie ładowane wcześniej sceny, nie są zapisywane do pliku.</summary>
        private int sceneId;
        /// <summary>Atrybut SceneTarget przycisku określający id sceny która budzona jest przez ten komunikat</summary>
        public string AttrSceneTarget { get; private set; }
        /// <summary>Atrybut LightScene</summary>
        public NumberAttribute AttrLightScene { get; private set; }
        /// <summary>
        /// Stays true until the setter runs; this is how the getter tells an unassigned target from
        /// id 0.
        /// </summary>
        private bool beforIntegrity = true;
        public object AttrSceneTargetId
        {
            get
            {
                if (beforIntegrity) return null;
                return sceneId;
            }
            set
            {
                beforIntegrity = false;
                // The value must be a boxed int; any other type throws InvalidCastException.
                sceneId = (int)value;
            }
        }
        /// <summary>16 poziomów</summary>
        public List<RegisterValueElement> ElemRegisterValueList { get; private set; }

        public WakeUpElement(XmlLogReader logReader)
        {
            buildObject(logReader);
        }

        /// <summary>
        /// Layout: 'O', 'K', scene id or 0xFF, light scene or 0xFF, register count, then one slot
        /// per possible register, with 3 zero bytes for each unused slot. Example: two registers
        /// give count 2, their records, and zero slots for the rest.
        /// </summary>
        public byte[] ToBytes()
        {
            List<byte> data = new List<byte>();
            data.Add((byte)'O');
            data.Add((byte)'K');
            // 0xFF marks an absent attribute or an unassigned id. An assigned id keeps only its
            // low 8 bits.
            if (AttrSceneTarget == null || AttrSceneTargetId == null)
                data.Add(0xFF);
            else
                data.Add((byte)(int)AttrSceneTargetId);
            if (AttrLightScene == null) data.Add(0xFF);
            else data.Add((byte)AttrLightScene.Value);

            // Without a list the count is 0, followed by 48 zero bytes.
            if (ElemRegisterValueList == null)
            {
                data.Add(0);
                data.AddRange(new byte[48]);
            }
            else
            {
                data.Add((byte)ElemRegisterValueList.Count);
                for (int i = 0; i < Basic.REG_VAL_ARRAY_MAX_SIZE; i++)
                {
                    if (i < ElemRegisterValueList.Count)
                        data.AddRange(ElemRegisterValueList[i].ToBytes());
                    else
                        data.AddRange(new byte[3]);
                }
            }
            return data.ToArray();
        }

        public override string ToString()
        {
            return WakeUpTag;
        }

        private void buildObject(XmlLogReader logReader)
        {
            int depth = logReader.Reader.Depth;

            readAttributes(logReader);
            //na dalszym poziomie nie ma tekstu
            
            ElemRegisterValueList = new List<RegisterValueElement>();

            logReader.Reader.Read();
            while (logReader.Reader.Depth > depth)
            {
                string name = logReader.Reader.Name;
                if (name != null && name == RegisterValueTag)
                {
                    // Surplus children are still parsed so the reader moves past them, then
                    // dropped with a log entry. All of them carry the limit as their index.
                    RegisterValueElement register = new RegisterValueElement(logReader.getElementLogReader(ElemRegisterValueList.Count));
                    if (ElemRegisterValueList.Count < Basic.REG_VAL_ARRAY_MAX_SIZE)
                        ElemRegisterValueList.Add(register);
                    else
                        logReader.addLogTooManyElements(WakeUpTag, RegisterValueTag, Basic.REG_VAL_ARRAY_MAX_SIZE);
                }
                else
                {
                    logReader.addLogUnknownElement();
                    logReader.Reader.Read();
                }
            }

            if (logReader.Reader.NodeType == XmlNodeType.EndElement && logReader.Reader.Name == WakeUpTag)
                logReader.Reader.Read();
        }

        private void readAttributes(XmlLogReader logReader)
        {
            while (logReader.Reader.MoveToNextAttribute())
            {
                switch (logReader.Reader.Name)
                {
                    case "SceneTarget":
                        // Stored as read; nothing here checks that the target exists.
                        AttrSceneTarget = logReader.Reader.Value;
                        break;
                    case "LightScene":
                        AttrLightScene = new NumberAttribute(logReader.getAttributeLogReader(), 0, 15);
                        break;
                    default:
                        logReader.addLogUnknownAttribute();
                        break;
                }
            }
        }
    }
}
