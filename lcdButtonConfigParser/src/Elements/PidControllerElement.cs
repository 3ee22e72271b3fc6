/*
 * Reads a PidController element in which Kp, Ti, Td and Setpoint can each come from either a
 * constant or a register. Conflicting, unknown and missing attributes are logged as they are
 * found. Defaults are filled in afterwards so that every field ToBytes reads is non-null. ToBytes
 * then packs the values into a block whose third byte holds flags saying which source each
 * parameter uses, whether an activator applies, and the mode. The reader constructor must have run
 * readAttributes before ToBytes is called, because ToBytes reads the attributes without null
 * checks.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using lcdButtonConfigParser.Xml;
using System.Collections.Generic;
using lcdButtonConfigParser.Xml.Attributes;

namespace lcdButtonConfigParser.Xml.Elements {
    /*
    <PidController   KpValue="100"
                     KpRegister="KP"
                     TiValue="200"
                     TiRegister="TI"
                     TdValue="0"
                     TdRegister="TD"
                     SetpointValue="1000"
                     SetpointRegister="VAR_2"
                     InputRegister="VAR_1"
                     Minimum="0"
                     Maximum="120"
                     AlwaysOn="False"
                     ActivatorRegister="MODIF_STATE"
                     ActivatorBitNumber="0"
                     ActivatorBitValue="True"
                     HeatingMode="True" />
     */
    internal class PidControllerElement : Element {
        /// <summary>
        /// In each Value/Register pair, at most one member ends up non-null after parsing. A
        /// non-null register makes ToBytes ignore the constant.
        /// </summary>
        public NumberSignAttribute AttrKpValue { get; private set; }
        public MbRegisterAttribute AttrKpRegister { get; private set; }
        public NumberSignAttribute AttrTiValue { get; private set; }
        public MbRegisterAttribute AttrTiRegister { get; private set; }
        public NumberSignAttribute AttrTdValue { get; private set; }
        public MbRegisterAttribute AttrTdRegister { get; private set; }
        public NumberSignAttribute AttrSetpointValue { get; private set; }
        public MbRegisterAttribute AttrSetpointRegister { get; private set; }
        public MbRegisterAttribute AttrInputRegister { get; private set; }
        /// <summary>
        /// Minimum and maximum are parsed in the range 0 to 100, so each fits in the single byte
        /// ToBytes writes for it.
        /// </summary>
        public NumberAttribute AttrMinimum { get; private set; }
        public NumberAttribute AttrMaximum { get; private set; }
        /// <summary>
        /// When AlwaysOn is true, the three activator attributes can stay null, because neither
        /// readAttributes nor ToBytes needs them then.
        /// </summary>
        public BoolAttribute AttrAlwaysOn { get; private set; }
        public MbRegisterAttribute AttrActivatorRegister { get; private set; }
        public MbBitAttribute AttrActivatorBitNumber { get; private set; }
        public BoolAttribute AttrActivatorBitValue { get; private set; }
        public BoolAttribute AttrHeatingMode { get; private set; }

        /// <summary>
        /// Consumes the element and any children, leaving the reader after it.
        /// </summary>
        public PidControllerElement(XmlLogReader logReader) {
            buildObject(logReader);
        }

        /// <summary>
        /// Block layout: 'O','K', a flag byte, four 2-byte gain/setpoint fields (register number or
        /// constant), input register, minimum, maximum, activator register and bit.
        /// </summary>
        public byte[] ToBytes()
        {
            List<byte> result = new List<byte>();
            result.Add(0x4F);
            result.Add(0x4B);
            // A 0 placeholder is written at index 2 now and replaced with the flag bits once every
            // field is known.
            byte tmp = 0;
            result.Add(tmp);
            // Bits 0 to 3 mark Kp, Ti, Td and Setpoint as taken from a register instead of a
            // constant.
            if (AttrKpRegister != null)
            {
                tmp |= (1 << 0);
                // The register number is cast to UInt16, so it takes two bytes in BitConverter's
                // machine byte order.
                result.AddRange(BitConverter.GetBytes((UInt16)AttrKpRegister.Value));
            }
            else 
            {
                // This branch runs only when no register was read, and readAttributes then
                // guarantees the constant exists.
                result.AddRange(BitConverter.GetBytes(AttrKpValue.Value));
            }
            if (AttrTiRegister != null)
            {
                tmp |= (1 << 1);
                result.AddRange(BitConverter.GetBytes((UInt16)AttrTiRegister.Value));
            }
            else
            {
                result.AddRange(BitConverter.GetBytes(AttrTiValue.Value));
            }
            if (AttrTdRegister != null)
            {
                tmp |= (1 << 2);
                result.AddRange(BitConverter.GetBytes((UInt16)AttrTdRegister.Value));
            }
            else
            {
                result.AddRange(BitConverter.GetBytes(AttrTdValue.Value));
            }
            if (AttrSetpointRegister != null)
            {
                tmp |= (1 << 3);
                result.AddRange(BitConverter.GetBytes((UInt16)AttrSetpointRegister.Value));
            }
            else
            {
                result.AddRange(BitConverter.GetBytes(AttrSetpointValue.Value));
            }
            // Input register is a single byte with no flag, because it is always a register.
            result.Add(AttrInputRegister.Value);
            // Casting to byte does not lose anything, since both values are limited to 0 to 100.
            result.Add((byte)AttrMinimum.Value);
            result.Add((byte)AttrMaximum.Value);
            // When AlwaysOn is set, 0xFF 0xFF fills the activator register and bit slots and bit 4
            // is set.
            if (AttrAlwaysOn.Value) 
            {
                tmp |= (1 << 4);
                result.Add(0xFF);
                result.Add(0xFF);
            }
            else 
            {
                // Reached only with AlwaysOn false, in which case readAttributes has supplied the
                // activator register and bit number.
                result.Add(AttrActivatorRegister.Value);
                result.Add(AttrActivatorBitNumber.Value);
                if (AttrActivatorBitValue.Value)
                    tmp |= (1 << 5);
            }
            // Bit 6 is set for cooling, so heating is the default with the bit clear.
            if (!AttrHeatingMode.Value)
                tmp |= (1 << 6);

            // Writes the finished flag byte over the placeholder.
            result[2] = tmp;
            // With Kp from a register, the other three as constants, AlwaysOn true and heating
            // mode, the flags are 0x01 | 0x10 = 0x11. With all four as constants, AlwaysOn false,
            // bit value true and cooling, they are 0x20 | 0x40 = 0x60.
            return result.ToArray();
        }

        public override string ToString() {
            return PidControllerTag;
        }

        private void buildObject(XmlLogReader logReader) {
            // The depth of the start tag bounds the skipping of children below.
            int depth = logReader.Reader.Depth;

            readAttributes(logReader);

            // Read leaves the attributes and moves to the first child, or past the element if it
            // is empty.
            logReader.Reader.Read();
            // Any nested node is reported as unknown and skipped.
            while (logReader.Reader.Depth > depth) {
                logReader.addLogUnknownElement();
                logReader.Reader.Read();
            }

            // A non-empty element stops on its own end tag, which is consumed here so that the
            // next element starts cleanly.
            if (logReader.Reader.NodeType == XmlNodeType.EndElement
                && logReader.Reader.Name == PidControllerTag)
                logReader.Reader.Read();
        }

        private void readAttributes(XmlLogReader logReader) {
            while (logReader.Reader.MoveToNextAttribute()) {
                switch (logReader.Reader.Name) {
                    // Value and Register are mutually exclusive in each pair; whichever comes
                    // first in the attribute order wins and the second is logged.
                    case "KpValue": if (AttrKpRegister != null) logReader.addLogExclusionAttributes("KpValue", "KpRegister"); else
                        AttrKpValue = new NumberSignAttribute(logReader.getAttributeLogReader(), Int16.MinValue, Int16.MaxValue); break;
                    // The exclusion log always names the pair in the same order, whichever member
                    // of it came second.
                    case "KpRegister": if (AttrKpValue != null) logReader.addLogExclusionAttributes("KpValue", "KpRegister"); else
                        AttrKpRegister = new MbRegisterAttribute(logReader.getAttributeLogReader()); break;
                    case "TiValue": if(AttrTiRegister != null) logReader.addLogExclusionAttributes("TiValue", "TiRegister"); else 
                        AttrTiValue = new NumberSignAttribute(logReader.getAttributeLogReader(), Int16.MinValue, Int16.MaxValue); break;
                    case "TiRegister": if(AttrTiValue != null) logReader.addLogExclusionAttributes("TiValue", "TiRegister"); else
                        AttrTiRegister = new MbRegisterAttribute(logReader.getAttributeLogReader()); break;
                    case "TdValue": if (AttrTdRegister != null) logReader.addLogExclusionAttributes("TdValue", "TdRegister"); else
                        AttrTdValue = new NumberSignAttribute(logReader.getAttributeLogReader(), Int16.MinValue, Int16.MaxValue); break;
                    case "TdRegister": if (AttrTdValue != null) logReader.addLogExclusionAttributes("TdValue", "TdRegister"); else
                        AttrTdRegister = new MbRegisterAttribute(logReader.getAttributeLogReader()); break;
                    case "SetpointValue": if (AttrSetpointRegister != null) logReader.addLogExclusionAttributes("SetpointValue", "SetpointRegister"); else
                        AttrSetpointValue = new NumberSignAttribute(logReader.getAttributeLogReader(), Int16.MinValue, Int16.MaxValue); break;
                    case "SetpointRegister": if (AttrSetpointValue != null) logReader.addLogExclusionAttributes("SetpointValue", "SetpointRegister"); else
                        AttrSetpointRegister = new MbRegisterAttribute(logReader.getAttributeLogReader()); break;
                    // A repeated attribute simply replaces the earlier value, since only the
                    // Value/Register pairs check for a prior entry.
                    case "InputRegister": AttrInputRegister = new MbRegisterAttribute(logReader.getAttributeLogReader()); break;
                    case "Minimum": AttrMinimum = new NumberAttribute(logReader.getAttributeLogReader(), 0, 100); break;
                    case "Maximum": AttrMaximum = new NumberAttribute(logReader.getAttributeLogReader(), 0, 100); break;
                    case "AlwaysOn": AttrAlwaysOn = new BoolAttribute(logReader.getAttributeLogReader()); break;
                    case "ActivatorRegister": AttrActivatorRegister = new MbRegisterAttribute(logReader.getAttributeLogReader()); break;
                    case "ActivatorBitNumber": AttrActivatorBitNumber = new MbBitAttribute(logReader.getAttributeLogReader()); break;
                    case "ActivatorBitValue": AttrActivatorBitValue = new BoolAttribute(logReader.getAttributeLogReader()); break;
                    case "HeatingMode": AttrHeatingMode = new BoolAttribute(logReader.getAttributeLogReader()); break;

                    default:
                        logReader.addLogUnknownAttribute();
                        break;
                }
            }
            // If neither attribute of a pair is given, both names are logged and the constant
            // defaults, so ToBytes always has a value to write.
            List<string> missedAttrs = new List<string>();
            // Both pair names are reported because either one would have satisfied the
            // requirement.
            if (AttrKpRegister == null && AttrKpValue == null)
            {
                missedAttrs.Add("KpRegister");
                missedAttrs.Add("KpValue");
                AttrKpValue = new NumberSignAttribute();    // default value
            }
            if (AttrTiRegister == null && AttrTiValue == null)
            {
                missedAttrs.Add("TiRegister");
                missedAttrs.Add("TiValue");
                AttrTiValue = new NumberSignAttribute();    // default value
            }
            if (AttrTdRegister == null && AttrTdValue == null)
            {
                missedAttrs.Add("TdRegister");
                missedAttrs.Add("TdValue");
                AttrTdValue = new NumberSignAttribute();    // default value
            }
            if (AttrSetpointRegister == null && AttrSetpointValue == null)
            {
                missedAttrs.Add("SetpointRegister");
                missedAttrs.Add("SetpointValue");
                AttrSetpointValue = new NumberSignAttribute();    // default value
            }
            if (AttrInputRegister == null)
            {
                missedAttrs.Add("InputRegister");
                AttrInputRegister = new MbRegisterAttribute();
            }
            // Minimum and maximum are optional, limited to 0 to 100, and default to 0 and 100.
            if (AttrMinimum == null)
                AttrMinimum = new NumberAttribute(0);
            if (AttrMaximum == null)
                AttrMaximum = new NumberAttribute(100);
            // An absent AlwaysOn is not reported, and its default of true means the activator
            // attributes are never demanded.
            if (AttrAlwaysOn == null)
                AttrAlwaysOn = new BoolAttribute(true);
            // Activator settings are only required when AlwaysOn is false, and AlwaysOn defaults
            // to true.
            if (!AttrAlwaysOn.Value)
            {
                // Registers and bit number are required only in this case, and their absence is
                // logged.
                if (AttrActivatorRegister == null)
                {
                    missedAttrs.Add("ActivatorRegister");
                    AttrActivatorRegister = new MbRegisterAttribute();
                }
                if (AttrActivatorBitNumber == null)
                {
                    missedAttrs.Add("ActivatorBitNumber");
                    AttrActivatorBitNumber = new MbBitAttribute();
                }
                // An absent ActivatorBitValue defaults to true without being reported, which sets
                // flag bit 5 in ToBytes.
                if (AttrActivatorBitValue == null) 
                    AttrActivatorBitValue = new BoolAttribute(true);
            }
            // An absent HeatingMode is treated as heating, which leaves flag bit 6 clear.
            if (AttrHeatingMode == null)
                AttrHeatingMode = new BoolAttribute(true);

            // All missing names from the pairs, the input register and the activator are reported
            // in one log call.
            if (missedAttrs.Count > 0) logReader.addLogMissingAttribute(missedAttrs.ToArray());
        }
    }
}
