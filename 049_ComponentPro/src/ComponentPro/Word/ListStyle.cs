/*
 * Holds a list definition: a ListLevelCollection owned by this style, plus name, list type and
 * internal flags. The public constructor fills nine default bulleted or numbered levels through
 * c_PT4, while the internal two-argument constructor adds one or nine levels from the document
 * through c_RT4. The list type and name are written and read as attributes by c_EU1 and c_XT1, and
 * the levels are stored by c_LU1. c_NV1 gives a clone its own collection, and c_ZNB releases the
 * levels.
 */
using System;


namespace ComponentPro.Word
{
    public partial class ListStyle : SerializableNode, IStyle
    {
        /// <summary>
        /// Turns inch offsets into whole points for level indents.
        /// </summary>
        private const int PointsPerInch = 72;
        /// <summary>
        /// Bullet text for the first level of each group of three in c_PT4; the next two constants
        /// serve the second and third levels.
        /// </summary>
        internal const string BulletSymbol = "\uF0B7";
        internal const string BulletCircle = "o";
        internal const string BulletSquare = "\uF0A7";
        private ListLevelCollection _levels;
        private ListType _listType;
        private string _name;
        private bool _optionU8W;
        private bool _optionV8W;
        private bool _optionB8W;
        private string _textS9X;

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public ListType ListType
        {
            get
            {
                return _listType;
            }
            set
            {
                _listType = value;
            }
        }

        public ListLevelCollection Levels
        {
            get
            {
                return _levels;
            }
        }

        public StyleType StyleType
        {
            get
            {
                return StyleType.OtherStyle;
            }
        }

        internal bool c_U8W
        {
            get
            {
                return _optionU8W;
            }
            set
            {
                _optionU8W = value;
            }
        }

        internal bool c_V8W
        {
            get
            {
                return _optionV8W;
            }
            set
            {
                _optionV8W = value;
            }
        }

        internal bool c_B8W
        {
            get
            {
                return _optionB8W;
            }
            set
            {
                _optionB8W = value;
            }
        }

        internal string c_S9X
        {
            get
            {
                return _textS9X;
            }
            set
            {
                _textS9X = value;
            }
        }

        public ListStyle(WordDocument doc, ListType listType)
            : this(doc)
        {
            _listType = listType;
            c_PT4(listType);
        }

        internal ListStyle(WordDocument doc, ListType listType, bool isOneLevelList)
            : this(doc)
        {
            _listType = listType;
            c_RT4(listType, isOneLevelList);
        }

        /// <summary>
        /// Every other constructor chains here first, so Levels already exists and is bound to this
        /// style through c_DNW before any levels are added.
        /// </summary>
        internal ListStyle(WordDocument doc)
            : base(doc, doc)
        {
            _levels = new ListLevelCollection(this);
            _levels.c_DNW(this);
        }

        public static ListStyle CreateEmptyListStyle(WordDocument doc, ListType listType, bool isOneLevelList)
        {
            ListStyle style = new ListStyle(doc, listType, isOneLevelList);
            return style;
        }

        public IStyle Clone()
        {
            return c_NV1() as IStyle;
        }

        /// <summary>
        /// A null or empty collection is simply dropped to null; otherwise each level gets c_ZNB
        /// while the collection itself stays in place.
        /// </summary>
        internal void c_ZNB()
        {
            if (_levels == null || _levels.Count == 0)
            {
                _levels = null;
                return;
            }
            var levelCount = _levels.Count;
            ListLevel structure = null;
            for (int i = 0; i < levelCount; i++)
            {
                structure = _levels[i];
                structure.c_ZNB();
                structure = null;
            }
        }

        /// <summary>
        /// The clone gets a new collection owned by itself instead of the one from base.c_NV1, and
        /// c_HQW on this style's levels fills it.
        /// </summary>
        internal override object c_NV1()
        {
            ListStyle style = (ListStyle)base.c_NV1();
            style._levels = new ListLevelCollection(style);
            _levels.c_HQW(style._levels);
            return style;
        }

        internal override void c_LU1()
        {
            base.c_LU1();
            // Levels are stored under the key "levels", apart from the attributes written by
            // c_EU1.
            this.c_K1A.SetStoreValue("levels", Levels);
        }

        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            writer.WriteAttribute("Name", Name);
            writer.WriteAttribute("ListType", (Enum)ListType);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            // Name and ListType are read back under the same attribute names that c_EU1 writes.
            _name = reader.c_YHE("Name");
            this.ListType = (ListType)reader.ReadEnum("ListType", typeof(ListType));
        }

        internal void c_PT4(ListType listType)
        {
            // Clearing first means a repeated call replaces the levels instead of appending nine
            // more.
            Levels.c_KXB();
            Document.c_JB2(this);
            if (listType == ListType.Bulleted)
            {                
                // x takes 0.5, 2.0 and 3.5, so three passes add nine levels with indents 36, 72,
                // 108, then 144, 180, 216, then 252, 288, 324 points.
                for (float x = 0.5f; x < 4.5f; x += 1.5f)
                {
                    Levels.c_JEC(ListLevel.CreateBulletedLevel((int)(PointsPerInch * x), BulletSymbol, this));
                    Levels.c_JEC(ListLevel.CreateBulletedLevel((int)(PointsPerInch * (x + 0.5)), BulletCircle, this));
                    Levels.c_JEC(ListLevel.CreateBulletedLevel((int)(PointsPerInch * (x + 1)), BulletSquare, this));
                }
            }
            else
            {
                // Ids run 0 to 8 in order of addition, and each group of three cycles Arabic left,
                // lowercase letter right, lowercase Roman left, with the same indents as the
                // bulleted branch.
                var id = 0;
                for (float x = 0.5f; x < 4.5f; x += 1.5f)
                {
                    Levels.c_JEC(ListLevel.CreateNumberedLevel((int)(PointsPerInch * x), id++, ListNumberType.Arabic, ListNumberAlignment.Left, this));
                    Levels.c_JEC(ListLevel.CreateNumberedLevel((int)(PointsPerInch * (x + 0.5)), id++, ListNumberType.LowercaseLetter, ListNumberAlignment.Right, this));
                    Levels.c_JEC(ListLevel.CreateNumberedLevel((int)(PointsPerInch * (x + 1)), id++, ListNumberType.LowercaseRoman, ListNumberAlignment.Left, this));
                }
            }
        }

        /// <summary>
        /// Negative numbers throw; numbers past the last level are clamped to it, so with nine
        /// levels a request for 12 returns Levels[8].
        /// </summary>
        public ListLevel GetNearLevel(int levelNumber)
        {
           if (levelNumber < 0)
           {
               throw new ArgumentOutOfRangeException("number", "Value can not be less than 0");
           }
            if (levelNumber > Levels.Count - 1)
            {
                levelNumber = Levels.Count - 1;
            }
            return Levels[levelNumber];   
        }
        

        internal void c_RT4(ListType listType, bool isOneLevelList)
        {
            // Each pass adds the level returned by Document.c_JB2 for this style: one for a
            // one-level list, nine otherwise.
            int maxId = isOneLevelList ? 1 : 9;
            for (int i = 0; i < maxId; i++)
            {
                Levels.c_JEC(Document.c_JB2(this));
            }
        }
    }
}
