/*
 * Builds a project tree from the XML reader and turns it into per-page lists of flash write
 * messages. buildObject reads the GraphicsRoot attribute and hands each child element to its own
 * element class. It keeps scenes and PID controllers in capped lists and the last instance of
 * every other section, and fills missing sections with empty defaults. ToBytesPages lays scenes,
 * bar, state and number graphics and, for the user set, wake-up and PID data onto 0x20000-byte
 * pages. Each written page ends with an MD5 digest of its image.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;

using lcdButtonConfigParser.Xml.Attributes;


namespace lcdButtonConfigParser.Xml.Elements
{
    class ProjectElement : Element
    {
        /// <summary>
        /// Graphics folder: taken as given when absolute, otherwise resolved against the directory
        /// of XmlLogReader.FilePath, and "." when the attribute is missing.
        /// </summary>
        public string AttrGraphics { get; private set; }

        /// <summary>
        /// Holds at most Basic.SCENES_ARRAY_MAX_SIZE scenes in document order; scene n is written
        /// to the nth scene page.
        /// </summary>
        public List<SceneElement> ElemScenes { get; private set; }

        public DictionaryElement ElemDictionary { get; private set; }
        public NumberGraphicsSetElement ElemNumberGraphics { get; private set; }
        public StateGraphicsSetElement ElemStateGraphics { get; private set; }
        public BarGraphicsSetElement ElemBarGraphics { get; private set; }
        /// <summary>
        /// Capped at Basic.PIDS_ARRAY_MAX_SIZE entries, so the count byte written in ToBytesPages
        /// never exceeds that limit.
        /// </summary>
        public List<PidControllerElement> ElemPids { get; private set; }
        /// <summary>
        /// Stays null when the document has no wake-up element; ToBytesPages then writes 67 zero
        /// bytes plus CRC in its place.
        /// </summary>
        public WakeUpElement ElemWakeUp { get; private set; }


        public ProjectElement( XmlLogReader logReader )
        {
            buildObject( logReader );
        }


        /// <summary>
        /// Returns an array indexed by page number with Basic.PAGE_MAX_COUNT slots.
        /// serviceSceneFlag switches every section to the system page numbers and skips the PID
        /// page. Each built page holds the section's messages, followed by messages carrying an MD5
        /// digest of the page image.
        /// </summary>
        public List<SaveMessage>[] ToBytesPages( bool serviceSceneFlag, Hashtable imagesDict )
        {
            uint addrTmp, addrFlash;
            List<SaveMessage> messList;
            List<byte> flashData;
            byte[] itemData, tmpData;
            MD5 md5Provider = MD5.Create();
            int i, j, pageNum = 0;
            List<SaveMessage>[] pages = new List<SaveMessage>[Basic.PAGE_MAX_COUNT];

            // Scenes fill pages from the first scene page up to, but not including, the bar page.
            int sceneBegin = Basic.USER_SCENE_PAGE, sceneEnd = Basic.USER_BAR_PAGE;
            if ( serviceSceneFlag )
            {
                sceneBegin = Basic.SYSTEM_SCENE_PAGE;
                sceneEnd = Basic.SYSTEM_BAR_PAGE;
            }

            pageNum = sceneBegin;
            for ( i = sceneBegin; i < sceneEnd; i++ )
            {
                // Each page spans 0x20000 bytes: (i * 2) << 16 equals i * 0x20000, so page 3
                // starts at 0x60000.
                addrTmp = ( (uint)i * 2 ) << 16;

                if ( ( i - sceneBegin ) < ElemScenes.Count )
                {
                    // Save Scene
                    messList = ElemScenes[i - sceneBegin].ToMessBytes( ElemDictionary, addrTmp, imagesDict, AttrGraphics );
                    // A null result leaves this page's entry null, with neither a start pattern
                    // nor a digest.
                    if ( messList != null )
                    {

                        // Create Pages
                        pages[pageNum] = new List<SaveMessage>();
                        pages[pageNum].AddRange( messList );

                        // Rebuilds the page image for hashing. Each message carries its big-endian
                        // flash address in Data[6..9] and its payload from Data[10] up to the last
                        // 4 bytes; bytes no message covers stay zero.
                        tmpData = new byte[Page.MD5_ADDRESS];
                        foreach ( SaveMessage sm in messList )
                        {
                            // Subtracting the page base turns the absolute address into an index
                            // into tmpData; address 0x60100 on page 3 gives 0x100.
                            uint offset = ( ( (uint)sm.Data[6] << 24 ) | ( (uint)sm.Data[7] << 16 ) | ( (uint)sm.Data[8] << 8 ) | sm.Data[9] ) - addrTmp;
                            for ( j = 0; j < ( sm.Data.Length - 10 - 4 ); j++ )
                                tmpData[offset + j] = sm.Data[10 + j];
                        }
                        itemData = md5Provider.ComputeHash( tmpData );
                        // The digest is sent as its own messages at addrTmp | Page.MD5_ADDRESS,
                        // after the page data.
                        pages[pageNum].AddRange( SaveMessage.getObjects( addrTmp | Page.MD5_ADDRESS, itemData ) );
                    }
                }
                else
                {
                    // Save start pattern (if scene was't writed already)
                    itemData = new byte[] { 255 };
                    // An unused scene page gets a single 255 byte at its start and no digest.
                    pages[pageNum] = new List<SaveMessage>();
                    pages[pageNum].AddRange( SaveMessage.getObjects( addrTmp, itemData ) );
                }
                // pageNum moves in step with i, so after the loop it equals sceneEnd.
                pageNum++;
            }

            // Save Bar Graphics
            addrFlash = addrTmp = ( serviceSceneFlag ? 0x1d80000U : 0x800000U );
            // Bar graphics start at a fixed address, not one derived from pageNum: 0x800000 for
            // the user set and 0x1d80000 for the system set. For the user set pageNum stays at
            // sceneEnd, the user bar page.
            if ( serviceSceneFlag )
                pageNum = Basic.SYSTEM_BAR_PAGE;
            messList = new List<SaveMessage>();
            j = 0;
            foreach ( BarGraphicsElement barGraph in ElemBarGraphics.ElemGraphics )
            {
                // Create bar graphic
                messList.AddRange( barGraph.ToMessBytes( imagesDict, AttrGraphics, addrFlash ) );
                // Each bar graphic takes a 1280-byte slot.
                addrFlash += 1280;
                j++;

                // A page holds 100 bar graphics, since 100 * 1280 = 128000 bytes is below the
                // 131072-byte page. The full page is hashed and the next graphic starts at the
                // next page base.
                if ( j == 100 )
                {
                    pages[pageNum] = new List<SaveMessage>();
                    pages[pageNum].AddRange( messList );

                    tmpData = new byte[Page.MD5_ADDRESS];
                    foreach ( SaveMessage sm in messList )
                    {
                        uint offset = ( ( (uint)sm.Data[6] << 24 ) | ( (uint)sm.Data[7] << 16 ) | ( (uint)sm.Data[8] << 8 ) | sm.Data[9] ) - addrTmp;
                        for ( i = 0; i < ( sm.Data.Length - 10 - 4 ); i++ )
                            tmpData[offset + i] = sm.Data[10 + i];
                    }
                    itemData = md5Provider.ComputeHash( tmpData );
                    pages[pageNum].AddRange( SaveMessage.getObjects( addrTmp | Page.MD5_ADDRESS, itemData ) );

                    pageNum++;
                    messList = new List<SaveMessage>();
                    j = 0;
                    addrTmp += 0x20000;
                    addrFlash = addrTmp;
                }
            }

            // Flushes a partly filled last page; 250 bar graphics give pages of 100, 100 and 50.
            // With no bar graphics, no bar page is created.
            if ( j > 0 )
            {
                pages[pageNum] = new List<SaveMessage>();
                pages[pageNum].AddRange( messList );

                tmpData = new byte[Page.MD5_ADDRESS];
                foreach ( SaveMessage sm in messList )
                {
                    uint offset = ( ( (uint)sm.Data[6] << 24 ) | ( (uint)sm.Data[7] << 16 ) | ( (uint)sm.Data[8] << 8 ) | sm.Data[9] ) - addrTmp;
                    for ( i = 0; i < ( sm.Data.Length - 10 - 4 ); i++ )
                        tmpData[offset + i] = sm.Data[10 + i];
                }
                itemData = md5Provider.ComputeHash( tmpData );
                pages[pageNum].AddRange( SaveMessage.getObjects( addrTmp | Page.MD5_ADDRESS, itemData ) );

                pageNum++;
            }

            pageNum = Basic.USER_STATE_PAGE;
            if ( serviceSceneFlag )
                pageNum = Basic.SYSTEM_STATE_PAGE;
            addrFlash = (uint)( 0x20000 * pageNum );
            addrTmp = (uint)( 0x20000 * pageNum );
            flashData = new List<byte>();
            messList = new List<SaveMessage>();


            int gpId;
            for ( gpId = 0; gpId < ElemStateGraphics.ElemGraphics.Count; gpId++ )
            {
                itemData = ElemStateGraphics.ElemGraphics[gpId].ToBytes( imagesDict, AttrGraphics );

                // An empty item ends the current run: bytes gathered so far are written from the
                // run's start address, and the next run starts at the following 20-byte slot. With
                // gpId 2 empty, it starts at base + 60.
                if ( itemData.Length == 0 )
                {
                    if ( flashData.Count > 0 )
                    {
                        messList.AddRange( SaveMessage.getObjects( addrFlash, flashData.ToArray() ) );
                        flashData.Clear();
                    }
                    addrFlash = (uint)( addrTmp + ( ( gpId + 1 ) * 20 ) );
                }
                else
                {
                    // Non-empty items are appended back to back after the previous item in the
                    // run.
                    flashData.AddRange( itemData );
                }
            }

            if ( flashData.Count > 0 )
                messList.AddRange( SaveMessage.getObjects( addrFlash, flashData.ToArray() ) );

            // The state page is created and hashed even with no items, so it always carries a
            // digest.
            pages[pageNum] = new List<SaveMessage>();
            pages[pageNum].AddRange( messList );

            tmpData = new byte[Page.MD5_ADDRESS];
            foreach ( SaveMessage sm in messList )
            {
                uint offset = ( ( (uint)sm.Data[6] << 24 ) | ( (uint)sm.Data[7] << 16 ) | ( (uint)sm.Data[8] << 8 ) | sm.Data[9] ) - addrTmp;
                for ( i = 0; i < ( sm.Data.Length - 10 - 4 ); i++ )
                    tmpData[offset + i] = sm.Data[10 + i];
            }
            itemData = md5Provider.ComputeHash( tmpData );
            pages[pageNum].AddRange( SaveMessage.getObjects( addrTmp | Page.MD5_ADDRESS, itemData ) );

            pageNum++;
            pageNum = Basic.USER_NUMBER_PAGE;
            if ( serviceSceneFlag )
                pageNum = Basic.SYSTEM_NUMBER_PAGE;

            // Number graphics sit in 130-byte slots counted from this page base; the page is
            // always created, even if empty.
            addrFlash = addrTmp = (uint)( 0x20000 * pageNum );
            messList = new List<SaveMessage>();

            // Save Number Graphics
            foreach ( NumberGraphicsElement ngEl in ElemNumberGraphics.ElemGraphics )
            {
                messList.AddRange( ngEl.ToMessBytes( imagesDict, AttrGraphics, addrFlash ) );
                addrFlash += 130;
            }

            pages[pageNum] = new List<SaveMessage>();
            pages[pageNum].AddRange( messList );

            tmpData = new byte[Page.MD5_ADDRESS];
            foreach ( SaveMessage sm in messList )
            {
                uint offset = ( ( (uint)sm.Data[6] << 24 ) | ( (uint)sm.Data[7] << 16 ) | ( (uint)sm.Data[8] << 8 ) | sm.Data[9] ) - addrTmp;
                for ( i = 0; i < ( sm.Data.Length - 10 - 4 ); i++ )
                    tmpData[offset + i] = sm.Data[10 + i];
            }
            itemData = md5Provider.ComputeHash( tmpData );
            pages[pageNum].AddRange( SaveMessage.getObjects( addrTmp | Page.MD5_ADDRESS, itemData ) );

            // Only the user set gets the wake-up and PID page.
            if ( !serviceSceneFlag )
            {
                pageNum = Basic.USER_PIDS_PAGE;
                addrFlash = addrTmp = (uint)( 0x20000 * pageNum );
                // Wake-up data comes first; each block gets its own CRC from Utils.appendCrc.
                flashData = new List<byte>();
                messList = new List<SaveMessage>();

                // Wake Up
                if ( ElemWakeUp == null )
                    flashData.AddRange( Utils.appendCrc( new byte[67] ) );
                else
                    flashData.AddRange( Utils.appendCrc( ElemWakeUp.ToBytes() ) );

                // Pid Controller
                List<byte> pidRegisters = new List<byte>();
                // PID block: one count byte, then Basic.PIDS_ARRAY_MAX_SIZE entries of 14 bytes,
                // padded with zero entries after the configured ones. Its length is therefore
                // fixed however many PIDs exist.
                pidRegisters.Add( (byte)ElemPids.Count );
                for ( i = 0; i < Basic.PIDS_ARRAY_MAX_SIZE; i++ )
                {
                    if ( i < ElemPids.Count )
                        pidRegisters.AddRange( ElemPids[i].ToBytes() );
                    else
                        pidRegisters.AddRange( new byte[14] );
                }
                flashData.AddRange( Utils.appendCrc( pidRegisters.ToArray() ) );

                // Wake-up and PID blocks go out as one contiguous run from the page base.
                messList.AddRange( SaveMessage.getObjects( addrFlash, flashData.ToArray() ) );

                pages[pageNum] = new List<SaveMessage>();
                pages[pageNum].AddRange( messList );

                tmpData = new byte[Page.MD5_ADDRESS];
                foreach ( SaveMessage sm in messList )
                {
                    uint offset = ( ( (uint)sm.Data[6] << 24 ) | ( (uint)sm.Data[7] << 16 ) | ( (uint)sm.Data[8] << 8 ) | sm.Data[9] ) - addrTmp;
                    for ( i = 0; i < ( sm.Data.Length - 10 - 4 ); i++ )
                        tmpData[offset + i] = sm.Data[10 + i];
                }
                itemData = md5Provider.ComputeHash( tmpData );
                pages[pageNum].AddRange( SaveMessage.getObjects( addrTmp | Page.MD5_ADDRESS, itemData ) );
            }

            // Slots for pages no section wrote remain null.
            return pages;
        }


        public override string ToString()
        {
            return ProjectTag;
        }


        /// <summary>
        /// Reads the project element and its children, leaving the reader past the project's end
        /// tag.
        /// </summary>
        private void buildObject( XmlLogReader logReader )
        {
            // Depth is taken before readAttributes, because on an attribute node the reader
            // reports a depth one greater than the element's.
            int depth = logReader.Reader.Depth;
            readAttributes( logReader );
            ElemScenes = new List<SceneElement>();
            ElemPids = new List<PidControllerElement>();

            // Read moves from the attributes to the first child node, or past the element if it is
            // empty.
            logReader.Reader.Read();
            while ( logReader.Reader.Depth > depth )
            {
                switch ( logReader.Reader.Name )
                {
                    case SceneTag:
                        // The scene is built before the limit check so its XML is consumed either
                        // way; a surplus scene is parsed, then dropped and logged.
                        SceneElement newScene = new SceneElement( logReader.getElementLogReader( ElemScenes.Count ) );
                        if ( ElemScenes.Count < Basic.SCENES_ARRAY_MAX_SIZE )
                            ElemScenes.Add( newScene );
                        else
                            logReader.addLogTooManyElements( ProjectTag, SceneTag, Basic.SCENES_ARRAY_MAX_SIZE );
                        break;

                    // Single sections: a repeated tag replaces the earlier instance.
                    case NumberGraphicsSetTag:
                        ElemNumberGraphics = new NumberGraphicsSetElement( logReader.getElementLogReader() );
                        break;
                    case StateGraphicsSetTag:
                        ElemStateGraphics = new StateGraphicsSetElement( logReader.getElementLogReader() );
                        break;
                    case BarGraphicsSetTag:
                        ElemBarGraphics = new BarGraphicsSetElement( logReader.getElementLogReader() );
                        break;
                    case DictionaryTag:
                        ElemDictionary = new DictionaryElement( logReader.getElementLogReader() );
                        break;

                    case PidControllerTag:
                        // Same pattern as scenes: the PID element is always parsed, and only kept
                        // while under the limit.
                        PidControllerElement newPid = new PidControllerElement( logReader.getElementLogReader( ElemPids.Count ) );
                        if ( ElemPids.Count < Basic.PIDS_ARRAY_MAX_SIZE )
                            ElemPids.Add( newPid );
                        else
                            logReader.addLogTooManyElements( ProjectTag, PidControllerTag, Basic.PIDS_ARRAY_MAX_SIZE );
                        break;

                    case WakeUpTag:
                        ElemWakeUp = new WakeUpElement( logReader.getElementLogReader() );
                        break;

                    default:
                        logReader.addLogUnknownElement();
                        // Unknown nodes advance one read at a time, so each node inside an unknown
                        // subtree is logged separately.
                        logReader.Reader.Read();
                        break;
                }
            }

            if ( logReader.Reader.NodeType == XmlNodeType.EndElement &&
                 logReader.Reader.Name == ProjectTag )
                logReader.Reader.Read();

            // Missing sections become empty instances so ToBytesPages can iterate them without
            // null checks; ElemWakeUp is left null.
            if ( ElemDictionary == null )
                ElemDictionary = new DictionaryElement();

            if ( ElemScenes == null )
                ElemScenes = new List<SceneElement>();

            if ( ElemNumberGraphics == null )
                ElemNumberGraphics = new NumberGraphicsSetElement();

            if ( ElemStateGraphics == null )
                ElemStateGraphics = new StateGraphicsSetElement();

            if ( ElemBarGraphics == null )
                ElemBarGraphics = new BarGraphicsSetElement();
        }


        /// <summary>
        /// Only GraphicsRoot is recognised; any other attribute is logged as unknown.
        /// </summary>
        private void readAttributes( XmlLogReader logReader )
        {
            while ( logReader.Reader.MoveToNextAttribute() )
            {
                switch ( logReader.Reader.Name )
                {
                    case "GraphicsRoot":
                        if ( Path.IsPathRooted( logReader.Reader.Value ) )
                        {
                            AttrGraphics = logReader.Reader.Value;
                        }
                        else
                        {
                            // A relative value such as "img" is joined to the directory of
                            // XmlLogReader.FilePath.
                            AttrGraphics = Path.Combine( Path.GetDirectoryName( XmlLogReader.FilePath ), logReader.Reader.Value );
                        }
                        break;

                    default:
                        logReader.addLogUnknownAttribute();
                        break;
                }
            }
            if ( AttrGraphics == null )
                AttrGraphics = ".";
        }
    }
}
