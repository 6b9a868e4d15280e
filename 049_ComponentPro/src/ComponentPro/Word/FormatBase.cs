using System;
using System.Collections.Generic;

namespace ComponentPro.Word
{
	/// <summary>
	/// Our base class for formattings. This is base for other properties that support
	/// text formatting.
	/// </summary>
	public abstract partial class FormatBase : SerializableNode
	{

        #region Constants

        private const int OffsetStep      = 8;
        private const int HeaderKeyOffset = 4;
        private const int MaxOffset       = 32;
        private const int MaxKey          = 128;
        #endregion


        #region Fields
        internal Dictionary<int, Object>	propertyStore;		// properties storage.
		private FormatBase					baseFormat;			// base format object.        
        private FormatBase					ownerFormat;		// parent format object.                
        private int                         parentKey;          // parent prop key.
        internal int						offset;		        // offset. 

        internal Dictionary<int, bool>      updateFlags;          // used for property update.
        private List<System.IO.Stream>      directParagraphProps; // directPAP array list.
        private List<System.IO.Stream>      directCharacterProps; // directCHP array list.
        private bool						isDefault = true;	// false once any property has been set.
        internal SprmCollection sprms;		// Collection of sprms. 
        #endregion
		#region Protected methods
        internal abstract object GetDefaultValue(int key);

        #endregion
        #region Internal methods
        internal bool IsDefault
        {
            get { return this.isDefault; }
            set
            {
                // Only false is acted on; assigning true is ignored, so a format cannot be put
                // back to default this way.
                if (!value)
                    MarkNotDefault();
            }
        }

        internal Dictionary<int, Object> Properties
        {
            get
            {
                if (propertyStore == null)
                    propertyStore = new Dictionary<int, Object>();
                return propertyStore;
            }
        }

        internal FormatBase BaseFormat
        {
            get { return this.baseFormat; }
            set { this.baseFormat = value; }
        }

        internal int Offset { get { return offset; } }


        #endregion
        #region Internal properties

        /// <summary>
        /// Gets or sets value with a specified key.
        /// </summary>
        protected object this[int key]
        {
            get
            {

                // Every key but StyleName is loaded on demand before the store is read.
                this.EnsureProperty(key);

                int fullKey = this.GetFullKey(key);	// key with header info.

                object val = null;

                if (!this.Properties.ContainsKey(fullKey)) 
                    val = this.GetDefComposite(key);                
                else 
                    val = this.Properties[fullKey];                   
                                  
                // The base format is asked only when nothing was found here, so a value stored on
                // this format always wins over inheritance.
                if (val == null && this.BaseFormat != null && this.BaseFormat.propertyStore != null)                
                    val = this.BaseFormat[key];

                // Applies only when this format stores no value for the key. It then replaces even
                // a value inherited from the base format, whenever the character style overrides
                // the key.
                if (this.UsesStyleCharacterFormat(key))
                    val = (this as CharacterFormat).CharStyle.CharacterFormat[key];

                // The type-specific default is the last fallback, used only when every earlier
                // source gave null.
                if (val == null)
                    val = GetDefaultValue(key);

                return val;
            }
            set
            {
                int fullKey = this.GetFullKey(key);	// key with header info.
                this.Properties[fullKey] = value;
                // Marking this format as non-default also marks every owner up the chain.
                this.IsDefault = false;
                this.OnChange(this, key);
            }
        }

        internal FormatBase OwnerFormat
		{
			get {return this.ownerFormat;}
		}

        internal List<System.IO.Stream> DirectParagraphProps
        {
            get
            {
                if (directParagraphProps == null)
                    directParagraphProps = new List<System.IO.Stream>();
                return directParagraphProps;
            }
        }

        internal List<System.IO.Stream> DirectCharacterProps
        {
            get
            {
                if (directCharacterProps == null)
                    directCharacterProps = new List<System.IO.Stream>();
                return directCharacterProps;
            }
        }

        #endregion


        #region Construction/destruction
        public	FormatBase() : this (null)
		{}
        
        public FormatBase(WordDocument doc)
            : this(doc, null)
		{
		}        
        
        public FormatBase(WordDocument doc, Node owner) : base(doc, owner)
        {
            propertyStore       = new Dictionary<int,object>();
  
		}
        public FormatBase(FormatBase parent, int parentKey) : this(null)        
		{

            // Offsets grow by 8 per nesting level and may not pass 32, so nesting stops at offset
            // 32; the parent's offset, not the unused third constructor argument, decides the
            // depth.
            if (parent.Offset + (int)(OffsetStep) > (int)MaxOffset)
                throw new System.ArgumentOutOfRangeException("offset");
            
            if (parentKey > (int)MaxKey)
                throw new System.ArgumentOutOfRangeException("parentKey");

            // A nested format shares its parent's dictionary rather than owning one; its entries
            // are kept apart only by the parentKey bits that GetFullKey adds.
            this.propertyStore = parent.Properties;

            this.parentKey = parentKey;
            this.ownerFormat = parent;
            this.offset = parent.Offset + (int)OffsetStep;
		}
        public FormatBase(FormatBase parent, int parentKey,int parentOffset) : this(parent, parentKey)
		{}
        #endregion


       #region Internal methods


	   internal virtual void c_KZX(FormatBase source)
		{
            // properties are copied only when the source is none of these types.
            if (!(source is ParagraphFormat) && !(source is CharacterFormat) && !(source is RowFormat))
                this.CopyProperties(source);            

			this.EnsureComposites();
			this.IsDefault = false;
            if (updateFlags != null)
                updateFlags.Clear();

            // also copy the property revision info
            c_TS2(source);
		}

        
        internal virtual void c_TS2(FormatBase source)
        {
       
        }

        internal virtual void SetBaseFormat(FormatBase baseFormat)
        {
            this.baseFormat = baseFormat;
        }
        #endregion


        #region Public methods
		/// <summary>
		/// Returns true if the specified key exists.
		/// </summary>		
		public bool HasKey(int key)
		{
			// Properties creates the dictionary on first use, so this check never returns false.
			if (this.Properties == null)
				return false;

			return this.Properties.ContainsKey(GetFullKey(key));
		}

        public bool HasBoolKey(int key)
        {
            if (this.Properties == null)
                return false;

            // Looks up the key as given, without adding parentKey bits as HasKey does; the key and
            // the full key match only for a top-level format.
            if (this.Properties.ContainsKey(key))
            {
                if ((bool)this.Properties[key])
                    return true;
            }
            
            return false;
        }

		/// <summary>
		/// Re-formats all the text in this node with the current style.
		/// </summary>
		public void ClearFormatting()
		{
            // For a nested format this clears the shared dictionary, removing the owner's entries
            // and those of its sibling formats too.
            this.propertyStore.Clear();
		}


        #endregion


        #region Protected methods
        
        
        /// <summary>
        /// Sets the update flag for specified property.
        /// </summary>        
        protected void SetPropUpdateFlag(int propKey)
        {
            // lazy initialization
            CheckUpdateFlagsColl();

            // A key already flagged is left as it is, so repeated calls add no duplicates.
            if (!updateFlags.ContainsKey(propKey))
                updateFlags.Add(propKey, true);
        }


        /// <summary>
        /// Determines whether property is revised.
        /// </summary>        
        protected bool IsPropertyUpdated(int propertyKey)
        {
            CheckUpdateFlagsColl();

            // Calling this creates the flag dictionary as a side effect, even when it only answers
            // false.
            if (updateFlags.ContainsKey(propertyKey))
                return true;

            return false;
        }


        /// <summary>
        /// Ensures that update flags dictionary is created
        /// only when it is needed.
        /// </summary>
        protected void CheckUpdateFlagsColl()
        {
            if (updateFlags == null)
                updateFlags = new Dictionary<int, bool>();
        }

        /// <summary>
        /// Updates the operand value of an existing sprm.
        /// </summary>
        internal void UpdateSprmOperand(short sprmCode, byte operand)
        {
            // The operand is a byte, so only 0, 1, 128 and 129 get through; any other value leaves
            // the sprm untouched.
            if (operand < 0 || ((operand > 1 && operand < MaxKey) || operand > 129))
                return;

            // The base version returns int.MaxValue; subclasses map the key to its sprm option.
            int sprmOption = this.GetSprmOption(sprmCode);
            Sprm sprm = sprms[sprmOption];

            if (sprm != null)
                sprm.ByteValue = operand;
        }
		
        
        /// <summary>
		/// This method is called when this Format object is initialized with
		/// a default base composite. We must return the actual composite for this Format
		/// of course.
		/// </summary>		        
		protected virtual FormatBase GetDefComposite(int key)
		{
			return null;
		}

		
		/// <summary>		
		/// Here this format object pass a notification to it's parent object in order
		/// to inform the parent object (possibly a State object or another Format object)
		/// that they've changed.
		/// </summary>				
		protected virtual void OnChange(FormatBase format, int propKey)
		{
            // Passes the original format on unchanged, so the top owner learns which nested format
            // and key changed.
            if (this.ownerFormat!=null)
				this.OwnerFormat.OnChange(format, propKey);
		}

        internal virtual bool IsSet(int key)
        {
            return false;
        }
        
        /// <summary>
        /// Gets the Sprm option.
        /// </summary>        
        protected virtual int GetSprmOption(int propertyKey)
        {
            return int.MaxValue;
        }


        internal virtual void c_ZNB()
        {
            if (this.propertyStore != null)
            {
                this.propertyStore.Clear();
                this.propertyStore = null;
            }

            if (this.updateFlags != null)
            {
                this.updateFlags.Clear();
                this.updateFlags = null;
            }
            if (this.directCharacterProps != null)
            {
                this.directCharacterProps.Clear();
                this.directCharacterProps = null;
            }

            if (this.sprms != null)
            {
                this.sprms = null;
            }            
        }
        #endregion
        #region other methods

        /// <summary>
		/// Creates composite objects when a new doc is loaded. This method is necessary
		/// because the composite property objects must have thier owner property set when
		/// the object is initialized.
		/// </summary>
		protected internal virtual void EnsureComposites()
		{
		}

		protected void EnsureComposites(params int[] keys)
		{
			foreach(int key in keys)
			{
				// Relies on the subclass override; the base version returns null, which would fail
				// on the next line.
				FormatBase comp = this.GetDefComposite(key);
				comp.EnsureComposites();
				comp.IsDefault = false;
			}
		}


        /// <summary>
        /// Gets the base key for the specified key.
        /// </summary>		
        protected int GetBaseKey(int key)
        {
            return key - ((int)this.parentKey << (int)this.offset) - this.GetOwnerHeader();
        }


        /// <summary>
        /// Gets the full key (with header info) for the specified key.
        /// </summary>
        protected int GetFullKey(int key)
        {
            // Keys above 128 are refused here so they stay below the shifted parentKey bits.
            if (key > (int)MaxKey)
                throw new System.ArgumentOutOfRangeException("key");

            // Places parentKey, and each owner's parentKey, above the key's bits. Top level
            // (parentKey 0, offset 0): key 3 stays 3. Nested with parentKey 5 at offset 8: key 3
            // becomes 3 + (5 << 8) = 1283.
            return key + ((int)this.parentKey << (int)this.offset) + this.GetOwnerHeader();
        }


		/// <summary>
		/// Get the inherited composite.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="value">The default composite value.</param>
		/// <returns>The default composite value.</returns>
		protected FormatBase GetDefComposite(int key, FormatBase value)
		{
			int fullKey = this.GetFullKey(key);

            // Stores the composite before linking, so later reads find it here instead of asking
            // for a new default composite again.
            this.Properties[fullKey] = value;

			if (this.BaseFormat!=null && BaseFormat.Properties!=null)
			{				
				FormatBase compParent = null;
                if (this.BaseFormat.Properties.ContainsKey(fullKey))
					compParent = BaseFormat.Properties[fullKey] as FormatBase;

				// The composite inherits from the base format's composite under the same full key,
				// or gets a null base when there is none.
				value.SetBaseFormat(compParent);
			}

			return value;
		}
        #endregion

        #region private methods
        private int GetOwnerHeader()
        {
            int header = 0;
            for (FormatBase owner = this.ownerFormat; owner != null; owner = owner.ownerFormat)
                header += (int)owner.parentKey << (int)owner.offset;
            return header;
        }

        private void MarkNotDefault()
		{
			isDefault = false;	
			if (ownerFormat!=null)
				ownerFormat.IsDefault = false;
		}

        internal bool HasDirectCharacterProps()
        {
            if (this.directCharacterProps != null && this.directCharacterProps.Count != 0)
                return true;

            return false;
        }
        #endregion


       #region internal methods

        internal virtual void AcceptChanges()
        {
            if (sprms == null)// sprms not initialised, do nothing.
                return;

            int criteria = GetCriteriaSprmOption();

            if (criteria == 0)
                return;

            Sprm sprm = sprms[criteria];
            if (sprm != null)
            {
                // Removes the criteria sprm and everything after it. Cached properties and update
                // flags are cleared too, so later reads load values again.
                int index = sprms.Items.IndexOf(sprm);
                for (int i = index; i < sprms.Items.Count; )
                    sprms.Items.RemoveAt(i); // this will remove next sprm inner collection.

                if (this.updateFlags != null)
                    this.updateFlags.Clear();

                if (this.propertyStore != null)
                    this.propertyStore.Clear();
            }
        }

        internal virtual void RemoveTrailingSprms()
        {
            if (sprms == null || sprms.Size == 0)
                return;

            int criteria = GetCriteriaSprmOption();

            if (criteria == 0)
                return;

            Sprm sprm = sprms[criteria];
            if (sprm != null)
            {
                // Unlike TruncateSprms, the criteria sprm's item is kept; only the items after it
                // go, and the criteria key is removed from the lookup at the end.
                int index = sprms.Items.IndexOf(sprm);
                index += 1;
                List<Sprm> removedSprms = null;
                if (index < sprms.Count)
                {
                    // The trailing sprms are collected first so removing them does not shift the
                    // indexes still being read.
                    removedSprms = new List<Sprm>();
                    for (int i = index; i < sprms.Count;++ i)
                    {
                        removedSprms.Add(sprms.GetSprmAt(i));
                    }

                    foreach (Sprm removedSprm in removedSprms)
                    {
                        sprms.RemoveKey(removedSprm.OpcodeValue);
                        sprms.RemoveItem(removedSprm);
                    }
                }
                sprms.RemoveKey(criteria);
            }  
        }

        /// <summary>
        /// Each format type has its own criteria option; 0 means there is none, and both trimming
        /// methods then do nothing.
        /// </summary>
        private int GetCriteriaSprmOption()
        {
            if (this is CharacterFormat)
                return 10883;

            if (this is ParagraphFormat)
                return 9828;

            if (this is RowFormat)
                return 13928;
            return 0;
        }

        internal virtual void UpdateFormatting()
        {
        }

        internal virtual void c_TF2()
        {
        }

	internal void CopyProperties(FormatBase source)
        {
            Dictionary<int, Object> sourceProperties = source.Properties;
            // Replaces the store with a new dictionary, which also detaches a nested format from
            // its owner's shared one. Values are added as they are, so reference-type values are
            // shared with the source, not cloned.
            propertyStore = new Dictionary<int, Object>(sourceProperties.Count);
            System.Collections.IDictionaryEnumerator enumerator = (System.Collections.IDictionaryEnumerator)(sourceProperties.GetEnumerator());

            while (enumerator.MoveNext())
                this.propertyStore.Add((int)(enumerator.Key), enumerator.Value);
        }




        private bool UsesStyleCharacterFormat(int key)
        {
            int fullKey = this.GetFullKey(key);
            CharacterFormat format = this as CharacterFormat;

            if (format != null && !Properties.ContainsKey(fullKey) && format.CharStyle != null)
            {
                if (format.CharStyle.CharacterFormat.IsSet(key))
                    return true;
            }

            return false;
        }

        private void EnsureProperty(int key)
        {
            CharacterFormat charFormat = this as CharacterFormat;

            if (charFormat != null && key != (int)CharacterFormat.Prop.StyleName)
            {
                charFormat.LoadProperty(key);
                return;
            }

            ParagraphFormat paraFormat;

            if ((paraFormat = (this as ParagraphFormat)) != null && key != (int)ParagraphPropertyKey.StyleName)
            {
                paraFormat.LoadPropertyOnce(key);
                return;
            }
        }

        #endregion

    }





}
