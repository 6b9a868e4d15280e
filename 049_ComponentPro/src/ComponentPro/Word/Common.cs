/*
 * Defines the integer opcode names used for property-modifier codes, and a fixed-size binary
 * record that anchors a floating shape. ShapeAnchor reads, in order, five values with c_SKE (shape
 * id, then left, top, right and bottom edges), a flags word with c_UKE that it unpacks into
 * header, origin, wrapping and flag bits, and a final text-box count with c_SKE. Write emits the
 * same sequence with c_KRC and c_TKE. Read and Write share one mapping: an InFrontOfText style
 * with the below-text bit is held in memory as Behind and turned back when written.
 * AlignedShapeAnchor adds alignment values that Read, Write and Clone do not touch.
 */
using System;
using System.IO;

namespace ComponentPro.Word
{
    /// <summary>
    /// Each constant gives a name to one int opcode value; code that matches or emits opcodes
    /// depends on these exact numbers, so changing one changes both what is recognized and what is
    /// written. Being const, the values are copied into each use site at compile time.
    /// </summary>
    internal class SprmCodes
    {
        /// <summary>
        /// The SprmP names run unbroken from here through SprmPFAdjustRight; further SprmP entries
        /// appear lower down among other prefixes.
        /// </summary>
        public const int SprmPIstd = 17920;
        public const int SprmPIstdPermute = 50689;
        public const int SprmPIncLvl = 9730;
        public const int SprmPJc80 = 9219;
        public const int SprmPFSideBySide = 9220;
        public const int SprmPFKeep = 9221;
        public const int SprmPFKeepFollow = 9222;
        public const int SprmPFPageBreakBefore = 9223;
        public const int SprmPBrcl = 9224;
        public const int SprmPBrcp = 9225;
        public const int SprmPIlvl = 9738;
        public const int SprmPIlfo = 17931;
        public const int SprmPFNoLineNumb = 9228;
        public const int SprmPChgTabsPapx = 50701;
        public const int SprmPDxaRight80 = 33806;
        public const int SprmPDxaLeft80 = 33807;
        public const int SprmPNest80 = 17936;
        public const int SprmPDxaLeft180 = 33809;
        public const int SprmPDyaLine = 25618;
        public const int SprmPDyaBefore = 42003;
        public const int SprmPDyaAfter = 42004;
        public const int SprmPChgTabs = 50709;
        public const int SprmPFInTable = 9238;
        public const int SprmPFTtp = 9239;
        public const int SprmPDxaAbs = 33816;
        public const int SprmPDyaAbs = 33817;
        public const int SprmPDxaWidth = 33818;
        public const int SprmPPc = 9755;
        public const int SprmPBrcTop10 = 17948;
        public const int SprmPBrcLeft10 = 17949;
        public const int SprmPBrcBottom10 = 17950;
        public const int SprmPBrcRight10 = 17951;
        public const int SprmPBrcBetween10 = 17952;
        public const int SprmPBrcBar10 = 17953;
        public const int SprmPDxaFromText10 = 17954;
        public const int SprmPWr = 9251;
        public const int SprmPBrcTop80 = 25636;
        public const int SprmPBrcLeft80 = 25637;
        public const int SprmPBrcBottom80 = 25638;
        public const int SprmPBrcRight80 = 25639;
        public const int SprmPBrcBetween80 = 25640;
        public const int SprmPBrcBar80 = 26153;
        public const int SprmPBrcTop = 50766;
        public const int SprmPBrcLeft = 50767;
        public const int SprmPBrcBottom = 50768;
        public const int SprmPBrcRight = 50769;
        public const int SprmPFNoAutoHyph = 9258;
        public const int SprmPWHeightAbs = 17451;
        public const int SprmPDcs = 17452;
        public const int SprmPShd80 = 17453;
        public const int SprmPDyaFromText = 33838;
        public const int SprmPDxaFromText = 33839;
        public const int SprmPFLocked = 9264;
        public const int SprmPFWidowControl = 9265;
        public const int SprmPRuler = 50738;
        public const int SprmPFKinsoku = 9267;
        public const int SprmPFWordWrap = 9268;
        public const int SprmPFOverflowPunct = 9269;
        public const int SprmPFTopLinePunct = 9270;
        public const int SprmPFAutoSpaceDE = 9271;
        public const int SprmPFAutoSpaceDN = 9272;
        public const int SprmPWAlignFont = 17465;
        public const int SprmPFrameTextFlow = 17466;
        public const int SprmPISnapBaseLine = 9275;
        public const int SprmPAnld80 = 50750;
        public const int SprmPPropRMark90 = 50751;
        public const int SprmPOutLvl = 9792;
        public const int SprmPFBiDi = 9281;
        public const int SprmPFNumRMIns = 9283;
        public const int SprmPCrLf = 9284;
        public const int SprmPNumRM = 50757;
        public const int SprmPHugePapx = 26181;
        public const int SprmPHugePapx2 = 26182;
        public const int SprmPFUsePgsuSettings = 9287;
        public const int SprmPFAdjustRight = 9288;
        /// <summary>
        /// The SprmC run lasts through SprmCIdctHint. Values are not strictly ascending in
        /// declaration order: SprmCFComplexScripts (2178) sits between 2139 and 2140, so code must
        /// not rely on position to infer value.
        /// </summary>
        public const int SprmCFRMarkDel = 2048;
        public const int SprmCFRMarkIns = 2049;
        public const int SprmCFFldVanish = 2050;
        public const int SprmCPicLocation = 27139;
        public const int SprmCIbstRMark = 18436;
        public const int SprmCDttmRMark = 26629;
        public const int SprmCFData = 2054;
        public const int SprmCIdslRMark = 18439;
        public const int SprmCChs = 59912;
        public const int SprmCSymbol = 27145;
        public const int SprmCFOle2 = 2058;
        public const int SprmCIdCharType = 18443;
        public const int SprmCHighlight = 10764;
        public const int SprmCObjLocation = 26638;
        public const int SprmCFFtcAsciSymb = 10768;
        public const int SprmCIstd = 18992;
        public const int SprmCIstdPermute = 51761;
        public const int SprmCDefault = 10802;
        public const int SprmCPlain = 10803;
        public const int SprmCKcd = 10804;
        public const int SprmCFBold = 2101;
        public const int SprmCFItalic = 2102;
        public const int SprmCFStrike = 2103;
        public const int SprmCFOutline = 2104;
        public const int SprmCFShadow = 2105;
        public const int SprmCFSmallCaps = 2106;
        public const int SprmCFCaps = 2107;
        public const int SprmCFVanish = 2108;
        public const int SprmCFtcDefault = 19005;
        public const int SprmCKul = 10814;
        public const int SprmCSizePos = 59967;
        public const int SprmCDxaSpace = 34880;
        public const int SprmCLid = 19009;
        public const int SprmCIco = 10818;
        public const int SprmCCv = 26736;
        public const int SprmCHps = 19011;
        public const int SprmCHpsInc = 10820;
        public const int SprmCHpsPos = 18501;
        public const int SprmCHpsPosAdj = 10822;
        public const int SprmCMajority = 51783;
        public const int SprmCIss = 10824;
        public const int SprmCHpsNew50 = 51785;
        public const int SprmCHpsInc1 = 51786;
        public const int SprmCHpsKern = 18507;
        public const int SprmCMajority50 = 51788;
        public const int SprmCHpsMul = 19021;
        public const int SprmCYsri = 18510;
        public const int SprmCRgFtc0 = 19023;
        public const int SprmCRgFtc1 = 19024;
        public const int SprmCRgFtc2 = 19025;
        public const int SprmCCharScale = 18514;
        public const int SprmCFDStrike = 10835;
        public const int SprmCFImprint = 2132;
        public const int SprmCFSpec = 2133;
        public const int SprmCFObj = 2134;
        public const int SprmCPropRMark90 = 51799;
        public const int SprmCFEmboss = 2136;
        public const int SprmCSfxText = 10329;
        public const int SprmCFBiDi = 2138;
        public const int SprmCFDiacColor = 2139;
        public const int SprmCFComplexScripts = 2178;
        public const int SprmCFBoldBi = 2140;
        public const int SprmCFItalicBi = 2141;
        public const int SprmCFtcBi = 19038;
        public const int SprmCLidBi = 18527;
        public const int SprmCIcoBi = 19040;
        public const int SprmCHpsBi = 19041;
        public const int SprmCDispFldRMark = 51810;
        public const int SprmCIbstRMarkDel = 18531;
        public const int SprmCDttmRMarkDel = 26724;
        public const int SprmCBrc80 = 26725;
        public const int SprmCShd80 = 18534;
        public const int SprmCIdslRMarkDel = 18535;
        public const int SprmCFUsePgsuSettings = 2152;
        public const int SprmCCpg = 18539;
        public const int SprmCRgLid0_80 = 18541;
        public const int SprmCRgLid1_80 = 18542;
        public const int SprmCIdctHint = 10351;
        /// <summary>
        /// The six SprmPic constants form their own short run before the SprmS block.
        /// </summary>
        public const int SprmPicBrcl = 11776;
        public const int SprmPicScale = 52737;
        public const int SprmPicBrcTop80 = 27650;
        public const int SprmPicBrcLeft80 = 27651;
        public const int SprmPicBrcBottom80 = 27652;
        public const int SprmPicBrcRight80 = 27653;
        /// <summary>
        /// The SprmS run lasts through SprmSTextFlow; four more SprmSBrc names appear further down.
        /// </summary>
        public const int SprmSScnsPgn = 12288;
        public const int SprmSiHeadingPgn = 12289;
        public const int SprmSOlstAnm = 53762;
        public const int SprmSDxaColWidth = 61955;
        public const int SprmSDxaColSpacing = 61956;
        public const int SprmSFEvenlySpaced = 12293;
        public const int SprmSFProtected = 12294;
        public const int SprmSDmBinFirst = 20487;
        public const int SprmSDmBinOther = 20488;
        public const int SprmSBkc = 12297;
        public const int SprmSFTitlePage = 12298;
        public const int SprmSCcolumns = 20491;
        public const int SprmSDxaColumns = 36876;
        public const int SprmSFAutoPgn = 12301;
        public const int SprmSNfcPgn = 12302;
        public const int SprmSDyaPgn = 45071;
        public const int SprmSDxaPgn = 45072;
        public const int SprmSFPgnRestart = 12305;
        public const int SprmSFEndnote = 12306;
        public const int SprmSLnc = 12307;
        public const int SprmSGprfIhdt = 12308;
        public const int SprmSNLnnMod = 20501;
        public const int SprmSDxaLnn = 36886;
        public const int SprmSDyaHdrTop = 45079;
        public const int SprmSDyaHdrBottom = 45080;
        public const int SprmSLBetween = 12313;
        public const int SprmSVjc = 12314;
        public const int SprmSLnnMin = 20507;
        public const int SprmSPgnStart97 = 20508;
        public const int SprmSBOrientation = 12317;
        public const int SprmSBCustomize = 12318;
        public const int SprmSXaPage = 45087;
        public const int SprmSYaPage = 45088;
        public const int SprmSDxaLeft = 45089;
        public const int SprmSDxaRight = 45090;
        public const int SprmSDyaTop = 36899;
        public const int SprmSDyaBottom = 36900;
        public const int SprmSDzaGutter = 45093;
        public const int SprmSDmPaperReq = 20518;
        public const int SprmSPropRMark90 = 53799;
        public const int SprmSFBiDi = 12840;
        public const int SprmSFFacingCol = 12841;
        public const int SprmSFRTLGutter = 12842;
        public const int SprmSBrcTop80 = 28715;
        public const int SprmSBrcLeft80 = 28716;
        public const int SprmSBrcBottom80 = 28717;
        public const int SprmSBrcRight80 = 28718;
        public const int SprmSPgbProp = 21039;
        public const int SprmSDxtCharSpace = 28720;
        public const int SprmSDyaLinePitch = 36913;
        public const int SprmSClm = 20530;
        public const int SprmSTextFlow = 20531;
        /// <summary>
        /// The SprmT run lasts through SprmTVertAlign. SprmTFCantSplit90 (13315) and
        /// SprmTFCantSplit (13414) are distinct values, so each must be matched on its own.
        /// </summary>
        public const int SprmTJc90 = 21504;
        public const int SprmTDxaLeft = 38401;
        public const int SprmTDxaGapHalf = 38402;
        public const int SprmTFCantSplit90 = 13315;
        public const int SprmTFCantSplit = 13414;
        public const int SprmTTableHeader = 13316;
        public const int SprmTTableBorders80 = 54789;
        public const int SprmTDefTable10 = 54790;
        public const int SprmTDyaRowHeight = 37895;
        public const int SprmTDefTable = 54792;
        public const int SprmTDefTableShd80 = 54793;
        public const int SprmTTlp = 29706;
        public const int SprmTFBiDi = 22027;
        public const int SprmTHTMLProps = 29708;
        public const int SprmTSetBrc80 = 54816;
        public const int SprmTInsert = 30241;
        public const int SprmTDelete = 22050;
        public const int SprmTDxaCol = 30243;
        public const int SprmTMerge = 22052;
        public const int SprmTSplit = 22053;
        public const int SprmTSetBrc10 = 54822;
        public const int SprmTSetShd80 = 30247;
        public const int SprmTSetShdOdd80 = 30248;
        public const int SprmTTextFlow = 30249;
        public const int SprmTDiagLine = 54826;
        public const int SprmTVertMerge = 54827;
        public const int SprmTVertAlign = 54828;
        /// <summary>
        /// From here on prefixes are interleaved, so look constants up by name rather than by their
        /// place in the list.
        /// </summary>
        public const int SprmPRsid = 25703;
        public const int SprmCShd = 51825;
        public const int SprmPShd = 50765;
        public const int SprmTTableBorders = 54803;
        public const int SprmTCellPadding = 54834;
        public const int SprmTCellPaddingDefault = 54836;
        /// <summary>
        /// SprmNone is the only constant here equal to 0, so it cannot collide with any other name
        /// in this class.
        /// </summary>
        public const int SprmNone = 0;
        /// <summary>
        /// These two values are declared again as SprmCRsidProp2 and SprmCRsidText2 further down.
        /// </summary>
        public const int SprmCRsidProp = 26645;
        public const int SprmCRsidText = 26646;
        public const int SprmCRgLid0 = 18547;
        public const int SprmCRgLid1 = 18548;
        public const int SprmPFInnerTableCell = 9291;
        public const int SprmPFInnerTtp = 9292;
        public const int SprmTBrcTopCv = 54810;
        public const int SprmTBrcLeftCv = 54811;
        public const int SprmTBrcBottomCv = 54812;
        public const int SprmTBrcRightCv = 54813;
        public const int SprmTCellSpacingDefault = 54835;
        public const int SprmTFAutofit = 13845;
        /// <summary>
        /// Declared Bottom, Left, Right, Top, but the values run Top 53812, Left 53813, Bottom
        /// 53814, Right 53815.
        /// </summary>
        public const int SprmSBrcBottom = 53814;
        public const int SprmSBrcLeft = 53813;
        public const int SprmSBrcRight = 53815;
        public const int SprmSBrcTop = 53812;
        public const int SprmPDxaLeft1 = 33888;
        public const int SprmPTableProps = 25707;
        public const int SprmPItap = 26185;
        /// <summary>
        /// Same values as SprmSDxaColWidth (61955) and SprmSDxaColSpacing (61956). Because C#
        /// rejects duplicate case labels, a switch can list only one name from each pair.
        /// </summary>
        public const int SprmSDxaColWidth2 = 61955;
        public const int SprmSDxaColSpacing2 = 61956;
        public const int SprmTTableWidth = 62996;
        public const int SprmTWidthBefore = 62999;
        public const int SprmTWidthAfter = 63000;
        public const int SprmTWidthIndent = 63073;
        public const int SprmCCvUl = 26743;
        public const int SprmCFNoProof = 2165;
        public const int SprmPJc = 9313;
        /// <summary>
        /// SprmPDxaLeft (33886) is one above SprmPDxaRight (33885), the reverse of the
        /// SprmPDxaRight80/SprmPDxaLeft80 pair (33806/33807).
        /// </summary>
        public const int SprmPDxaLeft = 33886;
        public const int SprmPDxaRight = 33885;
        public const int SprmPFDyaBeforeAuto = 9307;
        public const int SprmPFDyaAfterAuto = 9308;
        public const int SprmTPropRMark = 54887;
        public const int SprmTPc = 13837;
        public const int SprmTDxaAbs = 37902;
        public const int SprmTDyaAbs = 37903;
        public const int SprmTDyaFromTextBottom = 37919;
        public const int SprmTDxaFromText = 37904;
        public const int SprmTDxaFromTextRight = 37918;
        public const int SprmTDyaFromText = 37905;
        public const int SprmTDefTableShd = 54802;
        public const int SprmTDefTableShd2nd = 54806;
        public const int SprmTDefTableShdRaw2nd = 54897;
        public const int SprmTDefTableShd3rd = 54796;
        public const int SprmTDefTableShdRaw3rd = 54899;
        public const int SprmTDefTableShdRaw = 54896;
        public const int SprmTSetShdTable = 54880;
        public const int SprmPFNoAllowOverlap = 9314;
        public const int SprmPDylBefore = 17496;
        public const int SprmPDylAfter = 17497;
        public const int SprmPIpgp = 25701;
        /// <summary>
        /// The name spells the value in hex: 0x6654 is 26196.
        /// </summary>
        public const int SprmP6654 = 26196;
        public const int SprmPBrcBar = 50771;
        public const int SprmPTIstdInfo = 50796;
        public const int SprmCLbcCRJ = 10361;
        public const int SprmCNeedFontFixup = 10886;
        public const int SprmCPbiGrf = 18568;
        /// <summary>
        /// Repeat SprmCRsidProp (26645) and SprmCRsidText (26646); as with the column pair above, a
        /// switch can use only one name of each.
        /// </summary>
        public const int SprmCRsidProp2 = 26645;
        public const int SprmCRsidText2 = 26646;
        public const int SprmCRsidRMDel = 26647;
        public const int SprmCPbiIBullet = 26759;
        public const int SprmCFWebHidden = 2065;
        /// <summary>
        /// Each of these names spells its own value in hex, for example 0x6800 = 26624 and 0xC800 =
        /// 51200.
        /// </summary>
        public const int Sprm6800 = 26624;
        public const int Sprm0A00 = 2560;
        public const int Sprm2A00 = 10752;
        public const int Sprm6900 = 26880;
        public const int SprmC800 = 51200;
        public const int Sprm6A00 = 27136;
        public const int Sprm4A00 = 18944;
        public const int SprmA900 = 43264;
        public const int SprmAA00 = 43520;
        public const int SprmAB00 = 43776;
        public const int SprmTCellBrcType = 54882;
        public const int SprmCPropRMark = 51849;
        public const int SprmCWall = 10883;
        public const int SprmPWall = 9828;
        public const int SprmPPropRMark = 50799;
        public const int SprmTWall = 13928;
        public const int SprmPFContextualSpacing = 9325;
    }

    /// <summary>
    /// One anchor record: the shape id, a rectangle given by four edge values, a packed flags word
    /// and a text-box count, always read and written in that order.
    /// </summary>
    [CLSCompliant(false)]
    internal class ShapeAnchor : BinaryRecord
    {
        /// <summary>
        /// Record length in bytes as a fixed number; Read and Write never consult it, so it does
        /// not follow changes to the field layout on its own.
        /// </summary>
        internal const int Size = 26;

        int shapeId;
        int left;
        int top;
        int right;
        int bottom;
        bool isInHeader;
        /// <summary>
        /// Kept as raw ints so any bit pattern from the flags word survives, even one with no
        /// matching enum member; the enum properties below cast in both directions without range
        /// checks.
        /// </summary>
        int horizontalOrigin;
        int verticalOrigin;
        int wrappingStyle;
        int wrappingType;
        bool rcaSimple;
        bool belowText;
        bool anchorLocked;
        int textBoxCount;

        internal int ShapeId { get { return shapeId; } set { shapeId = value; } }
        internal int Left { get { return left; } set { left = value; } }
        internal int Top { get { return top; } set { top = value; } }
        internal int Right { get { return right; } set { right = value; } }
        internal int Bottom { get { return bottom; } set { bottom = value; } }
        internal bool IsInHeader { get { return isInHeader; } set { isInHeader = value; } }

        internal HorizontalOrigin HorizontalRelativeTo { get { return (HorizontalOrigin)horizontalOrigin; } set { horizontalOrigin = (int)value; } }
        internal VerticalOrigin VerticalRelativeTo { get { return (VerticalOrigin)verticalOrigin; } set { verticalOrigin = (int)value; } }
        /// <summary>
        /// The setter stores into the same field Read decoded, which is how Read's Behind remapping
        /// reaches wrappingStyle.
        /// </summary>
        internal TextWrappingStyle WrappingStyle { get { return (TextWrappingStyle)wrappingStyle; } set { wrappingStyle = (int)value; } }
        internal TextWrappingType WrappingType { get { return (TextWrappingType)wrappingType; } set { wrappingType = (int)value; } }

        internal bool RcaSimple { get { return rcaSimple; } set { rcaSimple = value; } }
        internal bool BelowText { get { return belowText; } set { belowText = value; } }
        internal bool AnchorLocked { get { return anchorLocked; } set { anchorLocked = value; } }
        internal int TextBoxCount { get { return textBoxCount; } set { textBoxCount = value; } }

        /// <summary>
        /// Derived from the edges rather than stored: with top 100 and bottom 400, Height is 300;
        /// setting Height to 50 moves bottom to 150 and leaves top alone. Changing Top later alters
        /// Height, since bottom stays put.
        /// </summary>
        internal int Height { get { return bottom - top; } set { bottom = top + value; } }
        internal int Width { get { return right - left; } set { right = left + value; } }

        /// <summary>
        /// Consumes one record from the stream's current position and leaves the stream just past
        /// it.
        /// </summary>
        internal ShapeAnchor(Stream stream)
        {
            Read(stream);
        }

        /// <summary>
        /// Leaves every field at zero or false; Clone starts from this state before copying.
        /// </summary>
        internal ShapeAnchor()
        {
        }

        /// <summary>
        /// Fields are read in their stored order with no length or bounds check, so the stream must
        /// be positioned at the start of a record.
        /// </summary>
        internal void Read(Stream stream)
        {
            shapeId = c_SKE(stream);
            left = c_SKE(stream);
            top = c_SKE(stream);
            right = c_SKE(stream);
            bottom = c_SKE(stream);
            // Bit layout: 0 header, 1-2 horizontal origin, 3-4 vertical origin, 5-8 wrapping
            // style, 9-12 wrapping type, 13 rcaSimple, 14 belowText, 15 anchorLocked.
            int flags = c_UKE(stream);
            isInHeader = (flags & 1) != 0;
            // Example flags 0x4065: bit 0 gives isInHeader true, (0x65 & 0x6) >> 1 gives
            // horizontal origin 2, vertical origin 0, (0x65 & 0x1E0) >> 5 gives wrapping style 3,
            // wrapping type 0, and bit 14 sets belowText.
            horizontalOrigin = (flags & 0x0006) >> 1;
            verticalOrigin = (flags & 0x0018) >> 3;
            wrappingStyle = (flags & 0x01E0) >> 5;
            wrappingType = (flags & 0x1E00) >> 9;
            rcaSimple = (flags & 0x2000) != 0;
            belowText = (flags & 0x4000) != 0;
            anchorLocked = (flags & 0x8000) != 0;

            // An in-front style carrying the below-text bit is reported as Behind; this check must
            // follow the flag decoding because it reads both belowText and the decoded style.
            if (belowText && WrappingStyle == TextWrappingStyle.InFrontOfText)
            {
                WrappingStyle = TextWrappingStyle.Behind;
            }

            // Read last; Write emits it last as well, keeping the two orders in step.
            textBoxCount = c_SKE(stream);
        }

        /// <summary>
        /// Writes the fields in exactly the order Read consumes them, so a record written here can
        /// be read back into equal field values.
        /// </summary>
        internal void Write(Stream stream)
        {
            c_KRC(stream, shapeId);
            c_KRC(stream, left);
            c_KRC(stream, top);
            c_KRC(stream, right);
            c_KRC(stream, bottom);
            // This undoes the mapping done in Read. When belowText is set, a Behind style is
            // stored as InFrontOfText with the below-text bit. This changes the
            // WrappingStyle only in the bytes written, not on the object itself.
            int storedWrappingStyle = wrappingStyle;
            // A Behind style without belowText is written as the Behind value itself, and Read
            // then keeps it as Behind.
            if (WrappingStyle == TextWrappingStyle.Behind)
            {
                if (belowText)
                {
                    storedWrappingStyle = (int)TextWrappingStyle.InFrontOfText;
                }
            }
            // Values are shifted without masking, so each must stay within its bit range (0-3 for
            // the origins, 0-15 for wrapping style and type) or it spills into the neighbouring
            // fields.
            int flags = 0;
            flags |= isInHeader ? 1 : 0;
            flags |= horizontalOrigin << 1;
            flags |= verticalOrigin << 3;
            flags |= storedWrappingStyle << 5;
            flags |= wrappingType << 9;
            flags |= rcaSimple ? (1 << 13) : 0;
            flags |= belowText ? (1 << 14) : 0;
            flags |= anchorLocked ? (1 << 15) : 0;
            // The short cast keeps the low 16 bits, so anchorLocked in bit 15 survives as the sign
            // bit.
            c_TKE(stream, (short)flags);
            c_KRC(stream, textBoxCount);
        }

        /// <summary>
        /// Copies all fourteen fields, including the raw wrappingStyle, so no Behind remapping is
        /// applied; every field is an int or bool, so the copy shares nothing with the original.
        /// </summary>
        internal ShapeAnchor Clone()
        {
            ShapeAnchor copy = new ShapeAnchor();
            copy.textBoxCount = this.textBoxCount;
            copy.anchorLocked = this.anchorLocked;
            copy.belowText = this.belowText;
            copy.isInHeader = this.isInHeader;
            copy.rcaSimple = this.rcaSimple;
            copy.horizontalOrigin = this.horizontalOrigin;
            copy.verticalOrigin = this.verticalOrigin;
            copy.shapeId = this.shapeId;
            copy.wrappingStyle = this.wrappingStyle;
            copy.wrappingType = this.wrappingType;
            copy.left = this.left;
            copy.right = this.right;
            copy.bottom = this.bottom;
            copy.top = this.top;
            return copy;
        }
    }

    /// <summary>
    /// A ShapeAnchor that also carries horizontal and vertical alignment values.
    /// </summary>
    [CLSCompliant(false)]
    internal class AlignedShapeAnchor : ShapeAnchor
    {
        /// <summary>
        /// Neither field is part of the record bytes: Read, Write and Clone in the base class leave
        /// both at their defaults or ignore them.
        /// </summary>
        protected WordHorizontalAlignment horizontalAlignment;
        protected WordVerticalAlignment verticalAlignment;

        internal AlignedShapeAnchor()
        {
        }

        internal WordHorizontalAlignment HorizontalAlignment { get { return horizontalAlignment; } set { horizontalAlignment = value; } }
        internal WordVerticalAlignment VerticalAlignment { get { return verticalAlignment; } set { verticalAlignment = value; } }
    }
}
