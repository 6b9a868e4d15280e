/*
 * Converts list numbering between the Word 97 reader and writer records and the document model's
 * ListFormat, ListStyle and override styles. On read, ToListFormat turns a one-based override
 * index into its override record and list definition. It then gets a list style name and an
 * override style name, creating each style only the first time its identifier is seen and caching
 * the name in the shared DocListStyles.c_XBG dictionaries. ToListLevel and FromListLevel map one
 * level each way, marking the number's place with the character whose code equals the level index.
 * FromListStyle and FromOverrideStyle drive the write direction level by level.
 */
using ComponentPro.DF.DocumentModel.Word.Main;
using ComponentPro.Word;
using System;

internal class ListFormatConverter {
        /// <summary>
        /// Reads the list index and level from the reader's current properties (c_H5A) and hands
        /// them to the full overload.
        /// </summary>
        public static void ToListFormat(ComponentPro.Word.ListFormat listFormat, Word97ReaderBase source) {
        int istd = source.c_H5A.ListOverrideIndex;
        int listLID = source.c_H5A.ListLevel;
        ToListFormat(istd, listLID, listFormat, source);
    }
    /// <summary>
    /// Converts a list index and level into a ListFormat
    /// </summary>
    /// <param name="listIndex"></param>
    /// <param name="levelNumber"></param>
    /// <param name="listFormat"></param>
    /// <param name="source"></param>
    public static void ToListFormat(int listIndex, int levelNumber, ComponentPro.Word.ListFormat listFormat, Word97ReaderBase source) {
            // An index of 0 means no list; the flag is set but the method goes on, and the block
            // below is skipped because it needs an index above 0.
            if (listIndex == 0) {
            listFormat.c_Y7W = true;
        }
        c_KNA lst = source.c_KNA;
        // listIndex is one-based into c_A5A, so an index above the entry count returns with no
        // style applied; for example, an index of 4 with three entries stops here.
        if (listIndex > 0 && lst != null && lst.c_A5A.Count>0) {            if (lst.c_A5A.Count < listIndex) {
                return;
            }
            // The override record's c_E63 holds the identifier of the list definition it refers
            // to; that identifier is also the cache key for the generated list style.
            int lsfLvc = lst.c_A5A[listIndex - 1].c_E63;
            ListDefinitionRecord styl = lst.c_B5A.FindDefinition(lsfLvc);
            ListOverrideRecord lsfInstance=lst.c_A5A[listIndex - 1];
            // An override style is built and named only when the record carries per-level
            // overrides.
            if (lsfInstance.c_H63.Count > 0) {
                listFormat.c_U9X = GetOverrideStyleName(listIndex, source, lsfInstance, listFormat);
            }
            ApplyListStyle(listFormat, source, lsfLvc, styl, levelNumber);
            // Extra override properties in the current properties are applied last, so the style
            // name and level they hold replace those set just above.
            if (source.c_H5A.c_ZEY) {
                ApplyListOverride(listFormat, source);
            }
        }
    }
    /// <summary>
    /// Convert a ListStyle in a LS 
    /// </summary>
    /// <param name="style"></param>
    /// <param name="listData"></param>
    /// <param name="writer"></param>
    public static void FromListStyle(ComponentPro.Word.ListStyle style, ListDefinitionRecord listData, StyleSheet writer) {
        // Builds one ListLevelRecord per style level, in order, and passes the loop index as the
        // level number so each level's placeholder character matches its position.
        int num = 0;
        int num2 = style.Levels.Count;
        while (num < num2) {
            ComponentPro.Word.ListLevel level = style.Levels[num];
            ListLevelRecord item = new ListLevelRecord();
            FromListLevel(level, item, writer, num);
            listData.c_H63.Add(item);
            num++;
        }
    }
    /// <param name="listFormat">ListFormat to be formatted </param>
    /// <param name="source">Specifies the lfo instance</param>
    /// <param name="listId">istd </param>
    /// <param name="listData">LS structure</param>
    /// <param name="levelNumber">specifies the Level </param>
    private static void ApplyListStyle(ComponentPro.Word.ListFormat listFormat, Word97ReaderBase source, int listId, ListDefinitionRecord listData, int levelNumber) {
        // A level beyond the definition's level count falls back to 0, but a level equal to the
        // count is left alone and then fails the next test. With nine levels, level 10 becomes 0
        // and is applied, while level 9 applies nothing.
        if (levelNumber > listData.c_H63.Count) {
            levelNumber = 0;
        }
        if (levelNumber < listData.c_H63.Count) {
            // Must run before GetListStyleName: if the cached style for this identifier is no
            // longer in the document, its cache entry is dropped so that a new style is created
            // rather than naming one that is gone.
            RemoveMissingListStyle(listId, listFormat);
            string lstStyle = GetListStyleName(listFormat, source, listId, listData);
            
            listFormat.ListLevelNumber = levelNumber;
            listFormat.ApplyStyle(lstStyle);
        }
    }
    /// <summary>
    /// Apply listOverride Props 
    /// </summary>
    /// <param name="listFormat"></param>
    /// <param name="source"></param>
    private static void ApplyListOverride(ComponentPro.Word.ListFormat listFormat, Word97ReaderBase  source) {
        // Accepts the override index only when it is not 32767, is above 0 and is within the
        // override count; its second override style is stored in c_AJ2 and its list style name in
        // CustomStyleName, not through ApplyStyle.
        int ls = source.c_H5A.c_T63;
        if (ls != 32767 && ls>0 && ls <= source.c_KNA.c_A5A.Count) {
            c_KNA lst = source.c_KNA;
            int lsfLvc = lst.c_A5A[ls - 1].c_E63;
            ListDefinitionRecord wLS = (ListDefinitionRecord)lst.c_B5A.FindDefinition(lsfLvc);
            ListOverrideRecord lsf=lst.c_A5A[ls-1];
            if (lsf.c_H63.Count > 0) {
                listFormat.c_AJ2 = GetOverrideStyleName(ls, source, lsf, listFormat);
            }
            listFormat.CustomStyleName = GetListStyleName(listFormat, source, lsfLvc, wLS);
        }
        // A level of 0xff leaves the level number set earlier in place.
        int level = source.c_H5A.c_V63;
        if (level != 0xff) {
            listFormat.ListLevelNumber = level;
        }
    }
    /// <param name="listFormat"></param>
    /// <param name="source"></param>
    /// <param name="listId">istd</param>
    /// <param name="listData">LSTStyle</param>
    private static string GetListStyleName(ComponentPro.Word.ListFormat listFormat, Word97ReaderBase source, int listId, ListDefinitionRecord listData) {
        // On the first request for an identifier, a bulleted or numbered style is built from the
        // definition's levels, added to the document and cached. Later requests return the cached
        // name without touching the document.
        if (!DocListStyles.c_XBG.c_TSW.ContainsKey(listId)) {
            bool bulleted = IsBulleted(listData.c_H63);
            ComponentPro.Word.ListType lstType = bulleted ? ComponentPro.Word.ListType.Bulleted : ComponentPro.Word.ListType.Numbered;
            ComponentPro.Word.ListStyle lstStyle = ComponentPro.Word.ListStyle.CreateEmptyListStyle(listFormat.Document, lstType, listData.c_Z63);
            CopyLevels(listData.c_H63, lstStyle.Levels, source);
            // A new GUID in the name keeps generated style names distinct within the document.
            lstStyle.Name = bulleted ? "Bulleted_" + Guid.NewGuid().ToString() : "Numbered_" + Guid.NewGuid().ToString();
            // Numbering restart is set only when a style is newly created, so only the first list
            // that uses a definition restarts.
            listFormat.RestartNumbering = true;
            DocListStyles.c_XBG.c_TSW.Add(listId, lstStyle.Name);
            listFormat.Document.ListStyles.Add(lstStyle);
            lstStyle.c_U8W = listData.c_B73;
            if (listData.c_Z63) {
                lstStyle.c_V8W = true;
            }
            return lstStyle.Name;
        }
        return DocListStyles.c_XBG.c_TSW[listId];
    }
    /// <summary>
    /// Writes source level i into target level i, so the target collection must hold at least as
    /// many levels as the source list.
    /// </summary>
    private static void CopyLevels(ListLevelRecordList levels, ComponentPro.Word.ListLevelCollection targetLevels, Word97ReaderBase  source) {
        int num = 0;
        int num2 = levels.Count;
        while (num < num2) {
            ListLevelRecord level = levels[num];
            ToListLevel(level, targetLevels[num], source, num);
            num++;
        }
    }
    /// <summary>
    /// Copies the numbering settings of one stored level into a model level, then splits the number
    /// text into prefix and suffix around this level's placeholder character.
    /// </summary>
    private static void ToListLevel(ListLevelRecord levelData, ComponentPro.Word. ListLevel level,Word97ReaderBase source,int levelNumber) {
        level.PatternType = levelData.c_F73;
        level.UsePrevLevelPattern = levelData.UsePrevious;
        level.StartAt = levelData.c_DV2;
        level.NumberAlignment = levelData.Alignment;
        level.FollowCharacter = levelData.FollowCharacter;
        level.IsLegalStyleNumbering = levelData.IsLegal;
        level.NoRestartByHigher = levelData.NoRestart;
        level.c_M73 = levelData.IndentSaved;
            level.c_LQ1 = levelData.SavedIndent;
        level.c_NQ1 = levelData.IsTentative;
        if (level.PatternType == ComponentPro.Word.ListNumberType.Bullet)
            {
                level.BulletCharacter = levelData.NumberText;
            }
        else {
            char[] seps = { '\\', Convert.ToChar(levelNumber) };
            string[] list = levelData.NumberText.Split(seps);
            if (list.Length > 1) {
                level.NumberPrefix = list[0];
            level.NumberSufix = list[1];
            }else if(list[0]==System.String.Empty) {
                level.NumberPrefix = level.NumberSufix =null;
            }else {
                level.NumberPrefix = list[0];
                level.c_OAZ=true;
            }
        }
            // The record's character properties get the reader's c_MTW before they are converted
            // into the level's character format.
            levelData.c_PW2.c_MTW = source.c_MTW;
        c_YZA.c_MEX(levelData.c_PW2, level.CharacterFormat);
        c_ZZA.c_TFX(levelData.ParagraphProperties, level.ParagraphFormat);
        }
    /// <summary>
    /// Convertes a ComponentPro.Word.ListLevel into ListLevelRecord
    /// </summary>
    /// <param name="level"></param>
    /// <param name="levelData"></param>
    /// <param name="writer"></param>
    /// <param name="levelNumber"></param>
    internal static void FromListLevel(ComponentPro.Word.ListLevel  level,ListLevelRecord levelData,StyleSheet  writer,int levelNumber){
        // Reverses ToListLevel, copying the level's numbering settings into the record field by
        // field.
        levelData.c_F73 = level.PatternType;
        levelData.UsePrevious = level.UsePrevLevelPattern;
        levelData.c_DV2 = level.StartAt;
        levelData.Alignment = level.NumberAlignment;
        levelData.FollowCharacter = level.FollowCharacter;
        levelData.IsLegal = level.IsLegalStyleNumbering;
        levelData.NoRestart = level.NoRestartByHigher;
        levelData.IndentSaved = level.c_M73;
        levelData.SavedIndent = level.c_LQ1;
            levelData.IsTentative = level.c_NQ1;
        if (level.PatternType != ComponentPro.Word.ListNumberType.Bullet) {
            char _chr = Convert.ToChar(levelNumber);
            if (level.NumberPrefix == null && level.NumberSufix == null) {
                levelData.NumberText = string.Empty;
            } else {
                levelData.NumberText = level.NumberPrefix;
                if (!level.c_OAZ)
                {
                        levelData.NumberText += _chr.ToString() + level.NumberSufix;
                }
            }
                // Recomputes the placeholder offsets from the text just built.
                FillLevelNumberPositions(levelData.NumberText, ref levelData.LevelNumberPositions);
        }
        else
        {
            levelData.NumberText = level.BulletCharacter;
        }
        // The character and paragraph property holders are created only when missing, so existing
        // ones on the record are reused and filled.
        if (levelData.c_PW2 == null) {
            levelData.c_PW2 = new c_G4A(writer);
        }
        c_YZA.c_TWW(level.CharacterFormat,levelData.c_PW2);
        // When the character format carries key 2, the font name is converted to a font index and
        // written to both c_U73 and c_V73.
        if (level.CharacterFormat.HasKey(2)) {
            ushort val16 = (ushort)levelData.c_PW2.c_MTW.GetFontIndex(level.CharacterFormat.FontName);
            levelData.c_PW2.c_U73 = val16;
            levelData.c_PW2.c_V73 = val16;
        }
        if (levelData.ParagraphProperties == null) {
            levelData.ParagraphProperties = new ParagraphFormatCache();
        }
        c_ZZA.c_QTW(levelData.ParagraphProperties, level.ParagraphFormat, null);
    }

    /// <summary>
    /// Converts the number text into the positions of its level numbers
    /// </summary>
    /// <param name="numberText"></param>
    /// <param name="positions"></param>
    private static void FillLevelNumberPositions(string numberText, ref byte[] positions) {
        // Empty text returns with the positions array untouched.
        if (numberText == string.Empty) {
            return;
        }
        positions[0] = 1;
        int val = 0;
        for (int _indep = 0; _indep < 9; _indep++) {
            char[] seps = { '\\', Convert.ToChar(_indep) };
            string[] list = numberText.Split(seps);
            if (list.Length > 1) {
                positions[val] = (byte)(list[0].Length + 1);
                val++;
            }
        }
    }
    /// <param name="levels"></param>
    private static bool IsBulleted(ListLevelRecordList levels)
        {
            // True only when every level uses the bullet pattern; an empty level list also counts
            // as bulleted.
            bool flag = true;
        foreach (ListLevelRecord level in levels) {
                if (level.c_F73 != ComponentPro.Word.ListNumberType.Bullet) {
                    flag = false;
                    break;
                }
            }
            return flag;
        }
    /// <param name="listId">istd</param>
    /// <param name="listFormat"></param>
    private static void RemoveMissingListStyle(int listId, ComponentPro.Word.ListFormat listFormat) {
        // Drops the cached name for this identifier when the document no longer has a style of
        // that name, so GetListStyleName will create a new one.
        if (DocListStyles.c_XBG.c_TSW.ContainsKey(listId)) {
            string lstStyleName = DocListStyles.c_XBG.c_TSW[(int)listId];
            ComponentPro.Word.ListStyle lstStyle = listFormat.Document.ListStyles.FindByName(lstStyleName);
            if (lstStyle == null) {
                DocListStyles.c_XBG.c_TSW.Remove(listId);
            }
        }
    }
    /// <summary>
    /// Returns true when the current properties have no entry for 0x460B.
    /// </summary>
    private static bool HasNoListSprm(c_MBB source) {
        bool flag = false;
        c_Y5A data = source.c_H5A.PropertySprms[0x460B];
        if (data == null) {
            flag = true;
        }
        return flag;
    }

    private static string GetOverrideStyleName(int overrideIndex,Word97ReaderBase source,ListOverrideRecord overrideData,ComponentPro. Word.ListFormat listFormat) {
        // Override styles are cached by the zero-based index, overrideIndex - 1, in c_B9W. Each
        // index is built, named with a GUID and added to the document's overrides only once.
        if (!DocListStyles.c_XBG.c_B9W.ContainsKey(overrideIndex - 1)) {
            c_MZA lf0Style = new c_MZA(listFormat.Document);
            ToOverrideStyle(overrideData, lf0Style, source, listFormat.Document);
            lf0Style.Name = "LfoStyle_" + Guid.NewGuid().ToString();
            listFormat.Document.ListOverrides.c_JEC(lf0Style);
            DocListStyles.c_XBG.c_B9W.Add(overrideIndex - 1, lf0Style.Name);
            return lf0Style.Name;
        }
        return DocListStyles.c_XBG.c_B9W[overrideIndex - 1];
    }

    /// <summary>
    /// Copies the override's two top-level values, then adds one OverrideLevelFormat per level
    /// record, in record order.
    /// </summary>
    internal static void ToOverrideStyle(ListOverrideRecord overrideData,c_MZA overrideStyle,Word97ReaderBase source,ComponentPro. Word.WordDocument document) {
            overrideStyle.c_TU2 = overrideData.c_TU2;
            overrideStyle.c_UU2 = overrideData.c_UU2;
            for (int ilvl = 0; ilvl < overrideData.c_H63.Count; ilvl++) {
                ListOverrideLevelRecord lsfDataRecord = overrideData.c_H63[ilvl] as ListOverrideLevelRecord;
                ComponentPro.Word.OverrideLevelFormat  OverRideLevel = new ComponentPro.Word.OverrideLevelFormat(document);
            OverRideLevel.IsOverrideLevel = lsfDataRecord.c_FV2;
                OverRideLevel.IsStart = lsfDataRecord.c_EV2;
                OverRideLevel.c_HAY = lsfDataRecord.c_DV2;
                OverRideLevel.c_HV2 = lsfDataRecord.c_HV2;
                OverRideLevel.c_JV2 = lsfDataRecord.c_JV2;
                OverRideLevel.c_KV2 = lsfDataRecord.c_KV2;
            // A full level format is converted only when the record is marked as an override level
            // and carries level data; otherwise only the flags and start values are copied.
            if (lsfDataRecord.c_G83 != null && lsfDataRecord.c_FV2) {
                ToListLevel(lsfDataRecord.c_G83,OverRideLevel.OverridedFormat, source, ilvl);
                }
                overrideStyle.OverrideLevels.c_JEC(OverRideLevel);
            }
        }
    /// <summary>
    /// Reverses ToOverrideStyle, adding one ListOverrideLevelRecord per override level in order.
    /// The full level is written only when the level is marked as an override and has a format.
    /// </summary>
    internal static void FromOverrideStyle(c_MZA overrideStyle,ListOverrideRecord overrideData,StyleSheet  writer) {
            overrideData.c_TU2 = overrideStyle.c_TU2;
            overrideData.c_UU2 = overrideStyle.c_UU2;
            for (int ilvl = 0; ilvl < overrideStyle.OverrideLevels.Count; ilvl++) {
                ComponentPro.Word.OverrideLevelFormat OverRideLevel =overrideStyle.OverrideLevels[ilvl];
                ListOverrideLevelRecord lsfDataRecord = new ListOverrideLevelRecord(OverRideLevel.IsOverrideLevel);
                lsfDataRecord.c_FV2 = OverRideLevel.IsOverrideLevel;
                lsfDataRecord.c_EV2 = OverRideLevel.IsStart;
                lsfDataRecord.c_DV2 = OverRideLevel.c_HAY;
                lsfDataRecord.c_HV2 = OverRideLevel.c_HV2;
                lsfDataRecord.c_JV2 = OverRideLevel.c_JV2;
                lsfDataRecord.c_KV2 = OverRideLevel.c_KV2;
            if (OverRideLevel.OverridedFormat != null && OverRideLevel.IsOverrideLevel) {
                FromListLevel(OverRideLevel.OverridedFormat, lsfDataRecord.c_G83,writer,ilvl);
                }
                overrideData.c_H63.Add(lsfDataRecord);
            }
        }
}
