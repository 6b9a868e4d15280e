/*
 * Reads the text of one Word binary story piece by piece and sorts each piece into a
 * ReaderElementType. Each c_W9W call restores any saved stream position, measures the span up to
 * the next property boundary or table mark, then reads, decodes, trims and classifies it. Moving
 * through c_KJ8 and c_GG8 rebuilds the character properties (c_G4A) and the two paragraph caches
 * whenever the iterator c_RE8 crosses a run or paragraph boundary, so c_CJ8 classifies with the
 * current properties. Table marks from c_VGX are taken one side at a time by TakeMark and written
 * back by c_SBX. Shape anchors become shape, picture or watermark objects built from the records
 * in c_QWW.
 */
using ComponentPro.DF.DocumentModel.Word.Main;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;

namespace ComponentPro.Word
{
	/// <summary>
	/// Internal use only.
	/// </summary>
	[CLSCompliant(false)]
    abstract internal partial class Word97ReaderBase : c_MBB
	{
		/// <summary>
		/// Source file whose stream c_D57 holds the text being read; every position in this class
		/// is an offset in that stream.
		/// </summary>
		public WordBinaryFile   c_LE8;
		/// <summary>
		/// Loaded tables; c_VGX on it converts between file offsets and character positions and
		/// supplies sections, fields and table marks.
		/// </summary>
		public TableLoadData   c_PE8;
		/// <summary>
		/// Stylesheet used to look up the style for c_EH8; created on demand by c_NE8 if absent.
		/// </summary>
		protected StyleSheet    c_NZ0;
		/// <summary>
		/// Type of the last piece read, set by GetTextLength for story end or continued range,
		/// otherwise by c_CJ8.
		/// </summary>
		protected ReaderElementType  c_DH8;
		/// <summary>
		/// Value taken from the paragraph header in c_ZE8 (or from c_MJ8 in c_NE8) and used as the
		/// style key by CurrentParagraphRsid.
		/// </summary>
		protected int        c_EH8;
		/// <summary>
		/// Decoded text of the last piece; empty when nothing was read or the piece was discarded.
		/// </summary>
		protected string            c_CH8  = string.Empty;		

		/// <summary>
		/// Story iterator that tracks the current character run and paragraph and answers story end
		/// and boundary questions for a stream position.
		/// </summary>
		protected StoryTextIterator  c_RE8;
		protected StoryType     c_Z1M;
	
		/// <summary>
		/// Start offset of the current piece within the text produced so far; c_W9W sets it to the
		/// previous end (c_FG8).
		/// </summary>
		protected int        c_EG8;
		/// <summary>
		/// End offset of the current piece within the produced text, i.e. c_EG8 plus the length of
		/// c_CH8.
		/// </summary>
		protected int        c_FG8;

		private const int   NotFound  = -1;
		/// <summary>
		/// FIB numbers compared in GetDocumentVersion; values between two constants fall to the
		/// higher version.
		/// </summary>
		private const int   FibWord2000  =  544;
		private const int   FibWord2002  =  594;
		private const int   FibWord2003  =  616;

		/// <summary>
		/// Character properties of the run at the position, rebuilt by c_YE8 whenever the iterator
		/// enters a new run.
		/// </summary>
		private c_G4A paragraphProperties;
		/// <summary>
		/// Paragraph properties built from the paragraph's own property list only.
		/// </summary>
		private ParagraphFormatCache pieceProperties;
		/// <summary>
		/// Paragraph properties layered on the paragraph style's c_H5A.
		/// </summary>
		private ParagraphFormatCache styledPieceProperties;
		/// <summary>
		/// Table marks loaded lazily; TakeMark clears the side it consumes to int.MaxValue and
		/// NotFound so it is not found again.
		/// </summary>
		private BookmarkInfo[]  tableMarks;
		/// <summary>
		/// True while savedPosition holds a position that the next c_LKX call must restore.
		/// </summary>
		private bool  positionSaved;
		private long  savedPosition  = NotFound;

		/// <summary>
		/// Copy of the mark taken last by TakeMark; c_SBX uses it to restore the original entry.
		/// </summary>
		private BookmarkInfo  currentMark;
		private BookmarkInfo  previousMark;
		/// <summary>
		/// True when the taken side of currentMark is its start (c_DCX and FirstColumn), false when
		/// it is its end (c_UPW and LastColumn).
		/// </summary>
		private bool   markAtStart;

		private bool   tableCreated;

		/// <summary>
		/// Nesting counter raised on each M piece and reset to zero on each K piece by
		/// PeekTextLength.
		/// </summary>
		private int   tableLevel;
		/// <summary>
		/// Set by PeekTextLength when the peeked piece is of type M; FindTableBorderMark only
		/// matches marks while it is set.
		/// </summary>
		private bool   isRowEnd;

		public Word97ReaderBase( WordBinaryFile c_U07 )
		{
			c_LE8  = c_U07;
		}

		/// <summary>
		/// Leaves c_LE8 null; members that touch the file stream need it assigned before use.
		/// </summary>
		protected Word97ReaderBase()
		{
		}

		/// <summary>
		/// 获取此段落的FRSID.
		/// </summary>
		public int c_DUW { get { return c_EH8;   } }

		/// <summary>
		/// District 段落特性表的所有PHE(即复杂文件中的bin 表)
		/// </summary>
		public StyleSheet c_MTW { get { return c_NZ0; } }

		/// <summary>
		/// 返回内容类型
		/// </summary>
		public ReaderElementType c_EBX  { get { return c_DH8;   } }

		/// <summary>
		/// 段落的文本.
		/// </summary>
		public string c_KBX { get { return c_CH8;   }
                              set { c_CH8 = value; }
        }

		/// <summary>
		/// 段落属性.
		/// </summary>
		public c_G4A c_G4A { get { return paragraphProperties; } }

		/// <summary>
		/// 获取piece表的piece属性.
		/// </summary>
		public ParagraphFormatCache c_H5A{ get { return pieceProperties; } }

		/// <summary>
		/// 获取字符属性的piece表的piece属性.
		/// </summary>
		public ParagraphFormatCache c_B27 { get { return styledPieceProperties; } }

		/// <summary>
		/// 获取word最末尾保存数据的PAPX FKP位置.
		/// </summary>
		public c_KNA c_KNA { get { return c_PE8.c_VGX.c_KNA; } }

		/// <summary>
		/// 指示段落属性是否为表格线.
		/// </summary>
		public bool c_FGX { get { return this.c_H5A.InTable; } }

        /// <summary>
        /// 获取或设置word文档最末尾保存数据的FSIB位置.
        /// </summary>
        public c_D8A c_QWW { get { return c_PE8.c_VGX.c_QWW; }
                             set { c_PE8.c_VGX.c_QWW = value; }
        }

		public FieldTables FieldTables {
			get { return c_PE8.c_VGX.FieldTables; }
		}

        /// <summary>
        /// 返回FFA
        /// </summary>
        public c_FDB c_VGX { get { return c_PE8.c_VGX; } }

		/// <summary>
		/// 获取或设置内容在文件中的位置.
		/// </summary>
		public int c_BCX {
			// Converts the stream's file offset into a character position through the piece table;
			// the setter below does the reverse and moves the stream.
			get { int cp = (int) c_PE8.c_VGX.GetCharacterPosition( ( uint )c_LE8.c_D57.Position );
				  return cp;
				}
			set { uint fc = c_PE8.c_VGX.GetFileOffset( ( uint )value );
				  c_LE8.c_D57.Position = fc;
				} 

		}

		/// <summary>
		/// 获取或设置长字符属性（CHPX）的在文档中的位置偏移
		/// 返回数组，其中各项为 位置偏移,CHPX的FKP位置,偏移
		/// </summary>
		public BookmarkInfo[] c_TKX { get 
								{ if( tableMarks== null )
								  { tableMarks = c_PE8.c_VGX.c_D27(); }
                                  // The first read fetches the marks from c_VGX; later reads
                                  // return the same array, including sides already consumed by
                                  // TakeMark.
                                  return tableMarks;
                                  
								}
							   set { tableMarks = value; }
								
							 }

		public BookmarkInfo c_UAX {
			get { return currentMark; }
			set { currentMark = value; }
		}

		public BookmarkInfo c_HBX {
			get { return previousMark; }
			set { previousMark = value; }
		}

		/// <summary>
		/// 指示表格是否已创建.
		/// </summary>
		public bool IsTableCreated { 
			get { return tableCreated; }
			set { tableCreated = value; }
		}

		public bool c_WAX {
			get { return markAtStart; }
		}

		public DocumentVersion Version {
			get { return GetDocumentVersion(); }
		}
		protected Encoding c_D3B {
            get { return c_PE8.c_VGX.GetEncoding(c_LE8.c_D57.Position); }
		}

		/// <summary>
		/// 获取当前段落或piece的中文字符的长度.
		/// </summary>
		protected internal int c_T77 {
			// Byte width of one character under the encoding at the position: 2 when c_D3B equals
			// Encoding.Unicode, 1 in every other case. ReadText and TrimAtTerminator multiply
			// character counts by it to move the stream back.
			get { int charSize = 1 ;
				  if ( c_D3B == Encoding.ASCII || c_D3B == Encoding.UTF8 ) {
				  	charSize = 1 ;
				  } else if ( c_D3B == Encoding.Unicode ) {
				  	charSize = 2 ;
				  }
				  return charSize ;
				}
		}

        /// <summary>
        /// 获取当前段落对应的FRSID.
        /// </summary>
        protected StyleSheetStyle CurrentParagraphRsid
        {
			// Depends on c_EH8, so c_ZE8 sets c_EH8 before reading this property.
			get { return c_MTW.c_F4W( c_DUW ); }
		}

		/// <summary>
		/// 获取内容在内存中(FileCache)的位置.
		/// </summary>
		internal int c_WJX {
			get { return c_EG8; }
		}
		internal int c_WBX {
			get { return c_FG8; }
		}

		/// <summary>
		/// 移至下一段落
		/// </summary>
		/// <returns>返回当前piece的类型.
		/// <para>如果返回DocEnd则表示没有找到文档.</para>
		/// <para>如果返回piece，piece则表示无法找到下一个段落块.</para></returns>
        public virtual ReaderElementType c_W9W() {
            // Restore any saved position first, so a peek done with c_DG8 does not shift where the
            // next piece starts.
            c_LKX() ;		
			c_DH8  = ReaderElementType.A ;
			c_CH8  = string.Empty ;
			// GetTextLength can set c_DH8 to F or V; in that case, or when the length is 0,
			// nothing is read and that type is returned.
			int length = GetTextLength() ;
			if ( c_DH8 != ReaderElementType.F && c_DH8 != ReaderElementType.V && length > 0 ) {
				c_EG8 = c_FG8 ;
				// ReadText may shorten the piece at a terminator and move the stream back, so the
				// iterator is advanced by its return value, not by the measured length.
				c_RE8.c_BCX += ReadText( length ) ;
				// For example, with c_FG8 at 40 and a 5-character piece, c_EG8 becomes 40 and
				// c_FG8 becomes 45.
				c_FG8 = c_EG8 + c_CH8.Length ;
				c_CJ8() ;
			}
			return c_DH8 ;
        }

		// The field character at the reading position, read by the story readers from their story's field table.
		public virtual FieldCharacter c_WEX() {
			return null;
		}

		// The shape anchor (FSPA) at the reading position; only the main and header stories have shapes, and their
		// readers answer it, the other stories none.
		public virtual FileShapeAddress c_ADX() {
			return null;
		}

		/// <summary>
		/// Passes the file and the c_UXW value from the current character properties on to the
		/// table data; nothing is read here.
		/// </summary>
		public virtual c_OBB c_HEX() {
			return c_PE8.c_HEX( c_LE8 , this.c_G4A.c_UXW ) ;
		}

		public c_W9A c_DDX() {
			// Restores any saved position so that the anchor is looked up where the next piece
			// starts.
			c_LKX();
			FileShapeAddress fspa = c_ADX();
            if (fspa == null)
                return null;

            c_W9A shape = null;
			// Shapes missing from ShapesById, records that are not ShapeContainerRecord, and kinds
			// other than UE or ZC all give null.
			if ( c_QWW.ShapesById.ContainsKey( fspa.ShapeId ) ){
				ShapeContainerRecord sdp = c_QWW.ShapesById[ fspa.ShapeId ] as ShapeContainerRecord ;
				if ( sdp != null ) {
					switch( sdp.c_K0W.c_GXA ) {
					case c_BAB.UE :
						shape = CreateShape( sdp , fspa ) ;
						break ;
                    case c_BAB.ZC :
						shape = CreatePicture( sdp , fspa ) ;
						break ;
					}
				}
			}
			return shape ;
		}

        /// <summary>
        /// 创建图片
        /// </summary>
        public c_V4A c_EEX(FieldType c_LHP)
        {
            // Positions the c_ZCG stream at c_G4A.c_UXW before the object is built from c_C6J, so
            // the current character properties must be up to date.
            c_LE8.c_ZCG.Position = c_G4A.c_UXW;
			return new c_V4A(c_LHP, c_LE8.c_C6J);
        }

        /// <summary>
        /// 判断为水印,以及识别其效果及种类
        /// </summary>
        public bool c_YCX(WordDocument c_TDN)
        {
            // Returns true whenever the anchored shape is a watermark, even when the document
            // already has one and nothing is loaded.
            bool blnSucessful = false;
            // Only a HeaderStoryReader is checked for watermarks. Every other instance returns false.
            if (this is HeaderStoryReader)
            {
                c_LKX();
                FileShapeAddress fspa = c_ADX();
                if (fspa == null)
                    return false;

                ShapeContainerRecord sdp = null;
                if (c_QWW.ShapesById.ContainsKey(fspa.ShapeId))
                {
                    sdp = c_QWW.ShapesById[fspa.ShapeId] as ShapeContainerRecord;
                }
                if (sdp != null && IsWatermark(sdp))
                {
                    blnSucessful = true;
                    // Only the first watermark found fills the document; for any later one the
                    // shape is passed to c_FE7 with true.
                    if (c_TDN.Watermark.Type == WatermarkType.None)
                    {
                        if (sdp.c_K0W.c_GXA == c_BAB.DG)
                        {
                            LoadTextWatermark(sdp, c_TDN);
                            (c_TDN.Watermark as TextWatermark).c_Y3X = fspa.c_PYL;
                            (c_TDN.Watermark as TextWatermark).c_A4X = fspa.c_VQH;//传递宽度和高度
                        }
                        else if (sdp.c_K0W.c_GXA == c_BAB.ZC || sdp.c_K0W.c_GXA == c_BAB.EB)
                        {
                            // Kinds ZC and EB both load as a picture watermark; a watermark of any
                            // other kind sets nothing but still returns true.
                            LoadPictureWatermark(sdp, c_TDN, fspa);
                        }
                    }
                    else
                        c_QWW.c_FE7(sdp.c_K0W.c_SZW, true);
                }
            }
            return blnSucessful;
        }

        /// <summary>
        /// 返回段落属性FKP中CHPX的位置偏移数组[1]表示有多少个
        /// </summary>
        public BookmarkInfo[] c_D27() {
            // Unlike c_TKX, this reloads the marks every time and replaces any array whose sides
            // were already consumed.
            tableMarks = c_PE8.c_VGX.c_D27();
            return tableMarks;
		}
		
		/// <summary>
		/// False when the position is at the story end or c_KJ8 finds no further boundary; c_KJ8
		/// may also refresh the properties on the way.
		/// </summary>
		public bool c_HJ8() {
			bool result = true ;
			long position = c_LE8.c_D57.Position ;
			if ( c_RE8.IsAtStoryEnd( position ) || c_KJ8( position ) < 0L ) {
				result = false ;
			}
			return result ;
		}
		/// <summary>
		/// Saves only the first position; later calls before c_LKX keep that first one, so nested
		/// saves restore to the outermost point.
		/// </summary>
		public virtual void c_DG8() {
			if ( ! positionSaved ) {
				savedPosition   = c_LE8.c_D57.Position ;
				positionSaved = true ;
			}
		}
		/// <summary>
		/// Does nothing when no position is saved, so calling it at the start of each read is
		/// harmless.
		/// </summary>
		public virtual void c_LKX() {
			if ( positionSaved ) {
				c_LE8.c_D57.Position = savedPosition ;
				positionSaved  = false ;
			}
		}
		public bool c_SFX() {
			return c_PE8.c_VGX.c_SFX() ;
		}
		/// <summary>
		/// Writes back the side of the mark that TakeMark consumed, using the copy in currentMark,
		/// which makes that side available to the mark searches again; the other side stays as it
		/// is.
		/// </summary>
		internal void c_SBX() {
            if (currentMark == null) return;

			int index = currentMark.Index ;
			if ( markAtStart ) {
				tableMarks[ index ].c_DCX = currentMark.c_DCX ;
				tableMarks[ index ].FirstColumn = currentMark.FirstColumn ;
			} else {
				tableMarks[ index ].c_UPW = currentMark.c_UPW ;
				tableMarks[ index ].LastColumn = currentMark.LastColumn ;
			}
			currentMark  = null ;
		}

		/// <summary>
		/// Loads the marks only when none are held yet, leaving consumed sides untouched.
		/// </summary>
		protected void c_WE8() {
			if ( tableMarks == null ) {
				tableMarks = c_PE8.c_VGX.c_D27() ;
			}
		}
        #region 段落处理  

		/// <summary>
		/// 确保帧集合存在并获取当前段落的FRSID.
		/// </summary>
		protected virtual void c_NE8() {
			// Makes sure a stylesheet exists and takes its c_MJ8 as c_EH8, the value
			// CurrentParagraphRsid looks up.
			if ( c_NZ0 == null ) {
				c_NZ0 = new StyleSheet() ;
			}
			c_EH8 = c_NZ0.c_MJ8 ;
		}

		/// <summary>
		/// Properties are only refreshed once the position is inside the iterator's range; the
		/// returned boundary is negative when none follows, which GetTextLength treats as end of
		/// story.
		/// </summary>
		protected virtual long c_KJ8( long c_JJ8 ) {
			if ( ! c_RE8.IsBeforeRange( c_JJ8 ) ) {
				c_GG8( c_JJ8 ) ;
			}
			return c_RE8.GetNextBoundary( c_JJ8 ) ;
		}

		/// <summary>
		/// The run is checked before the paragraph, and each rebuild happens only when the iterator
		/// reports that it moved.
		/// </summary>
		protected virtual void c_GG8( long c_VS6 ) {
			if ( c_RE8.AdvanceCharacterRun( c_VS6 ) ) {
				c_YE8() ;
			} 
			if ( c_RE8.AdvanceParagraph( c_VS6 ) ) {
				c_ZE8() ;
			}
		}
        #endregion
        #region 文字类型及获取文本
		/// <summary>
		/// Classification depends on the whole piece: longer than one character is always plain
		/// type A, and only single characters map to special types.
		/// </summary>
		protected virtual void c_CJ8() {
			if ( c_CH8.Length > 1 ) {
				c_DH8 = ReaderElementType.A ;
				return ;
			} else if ( c_CH8.Length == 1 ) {
				switch ( c_CH8[ 0 ] ) {
				case '\x005' :
					c_DH8 = ReaderElementType.R ;
					break ;
				case '\r' :
					// When TableDepth is above 1, the flags on the piece decide between row end without
					// a terminator (K), table end (M) and paragraph end (B).
					if ( this.c_H5A.TableDepth > 1 ) {
						if( this.c_H5A.IsInnerTableRowEnd ) {
							//当前piece是一个无结束符的单元格行 
							c_DH8 = ReaderElementType.K ;
						} else if( this.c_H5A.InInnerTableCell ) {
							c_DH8 = ReaderElementType.M ;
						} else {
							c_DH8 = ReaderElementType.B ;
						}
					} else {
						//是单元内的段落 
						if( Array.BinarySearch( c_PE8.c_VGX.Sections.c_EZ5 , c_BCX ) > 0 && c_BCX != c_PE8.FileInfo.c_E85 ) {
							//是单元
							//最后一个单元跟后续结束符是在同一个PCE中 
							c_DH8 = ReaderElementType.C ;
						} else {
							c_DH8 = ReaderElementType.B ;
						}
					}
					break ;
				case '\x001' :
					c_DH8 = ReaderElementType.G ;
					break ;
				case '\x008' :
					c_DH8 = ReaderElementType.H ;
					break ;
				case '\f':
					// Takes the boundary that follows the iterator's current section (index c_B77
					// + 1) and compares its file offset with the stream position: equal gives C,
					// otherwise D.
					int[] fcClx = c_PE8.Tables.Tables.Sections.c_EZ5;
					int pos = fcClx[ ( c_RE8 as MainSectionIterator ).c_B77 + 1 ];
					uint cpPos = c_PE8.Tables.Tables.GetFileOffset( ( uint )pos );
					
					if( cpPos == c_LE8.c_D57.Position ) {
						c_DH8 = ReaderElementType.C ;
					} else {
						c_DH8 = ReaderElementType.D ;
					}
					break ;
				case '\x00E' :    //14
					c_DH8 = ReaderElementType.E ;
					break ;
				case '\x007' :
					//由于可能存在字段内嵌套的问题，因此不能判断字段的开始和结束 
					if( this.c_H5A.IsTableRowEnd || this.c_H5A.PropertySprms.GetOperand(29706)!=null ) {
						//目录中有TOC域类型URL需要特别处理 
						c_DH8 = ReaderElementType.K ;
					} else if( this.c_H5A.InTable ) {
						//域尾包含表格尾的情况 
						c_DH8 = ReaderElementType.M ;
					} else {
						c_DH8 = ReaderElementType.J ;
					}
					break ;
				case '\x002' :
					//自动编号 
					c_DH8 = ReaderElementType.L ;
					break ;
				case '\x013' :
					c_DH8 = ReaderElementType.N ;
					break ;
				case '\x014' :
					c_DH8 = ReaderElementType.O ;
					break ;
				case '\x015' :
					c_DH8 = ReaderElementType.P ;
					break ;
				case '\v':
					c_DH8 = ReaderElementType.S ;
					break ;
				case '\x028' :
					//doc的注释问题 
					if( this.c_G4A.PropertySprms[27145] != null ) {
						c_DH8 = ReaderElementType.T ;
					} else {
						c_DH8 = ReaderElementType.A ;
					}
					break ;
				case '\0' :
					c_DH8 = ReaderElementType.U ;
					break ;
				default :
					c_DH8 = ReaderElementType.A ;
					break ;
				}
			} else if( c_CH8.Length == 0  ) {
                c_DH8  = ReaderElementType.A ;
            }			
		}

        #endregion
        #region 帧处理
		/// <summary>
		/// Rebuilds the character properties from the iterator's current run, resolved against the
		/// stylesheet.
		/// </summary>
		protected void c_YE8() {
			Chpx sprms = c_RE8.CurrentCharacterRun ;
			paragraphProperties = new c_G4A( sprms, c_MTW);
		}

		/// <summary>
		/// Rebuilds both paragraph caches for the paragraph the iterator entered; c_EH8 is set from
		/// the header before the style lookup.
		/// </summary>
		protected void c_ZE8() {
			Papx pieceSprms = c_RE8.c_W87 ;
			Papx hugeSprms = null ;
			_ = pieceSprms.Sprms.c_XTY;

            // When property 26182 (or else 26181) is present, its first four bytes give an offset
            // in c_ZCG where a 2-byte length and a longer property list are stored.
            if (pieceSprms.Sprms[26181] != null || pieceSprms.Sprms[26182] != null )
            {
                byte[] bufPiecesGrpprl;
                int sepxOffset;
                short sepxLengthTemp;
				{
					bufPiecesGrpprl = pieceSprms.Sprms.GetOperand(26182);
					if ( bufPiecesGrpprl == null ) {
						bufPiecesGrpprl = pieceSprms.Sprms.GetOperand(26181);
					}					
					if ( bufPiecesGrpprl != null && bufPiecesGrpprl.Length >= 4 ) {
						sepxOffset  = BitConverter.ToInt32(bufPiecesGrpprl, 0);
						// The offset must leave room for the 2-byte length, and the length must
						// fit in the bytes left after it; any failed check falls back to the
						// piece's own list.
						if ( sepxOffset >= 0 && sepxOffset <= c_LE8.c_ZCG.Length - 2 ) {
							c_LE8.c_ZCG.Position = sepxOffset;
							bufPiecesGrpprl = new byte[ 2 ] ;
							int read = c_LE8.c_ZCG.Read( bufPiecesGrpprl , 0 , bufPiecesGrpprl.Length );
							if ( read == bufPiecesGrpprl.Length ) {
								sepxLengthTemp = BitConverter.ToInt16(bufPiecesGrpprl, 0);
								if ( sepxLengthTemp >= 0 && sepxLengthTemp <= c_LE8.c_ZCG.Length - c_LE8.c_ZCG.Position ) {
									// For example, an offset of 1000 with a length word of 30
									// parses 30 bytes starting at 1002 as the paragraph
									// properties.
									hugeSprms = new Papx( c_LE8.c_ZCG , ( int )sepxLengthTemp , true ) ;
								}
							}
						}
					}

				}
			}
			if ( hugeSprms == null ) {
				hugeSprms = pieceSprms ;
			}
			c_EH8 = pieceSprms.Header ;
			StyleSheetStyle fsFRSID = CurrentParagraphRsid;
			//piece格式表
			pieceProperties = new ParagraphFormatCache(hugeSprms);
			//新建一个FRSID格式表的piece
			styledPieceProperties = new ParagraphFormatCache(hugeSprms,fsFRSID.c_H5A);
		}

        #endregion
        #region 读取帧数据
        /// <summary>
        /// 获取该段落的文本
        /// </summary>
        /// <param name="c_KTB"></param>
        protected void c_AK8(int c_KTB)
        {
            // Reads c_KTB raw bytes from the stream and decodes them with c_D3B; the caller is
            // responsible for restoring the position when it only peeks.
            if (c_KTB < 1)
                throw new ArgumentOutOfRangeException("length must be larger than 0");

            byte[] buf = new byte[c_KTB];
            c_LE8.c_D57.Read(buf, 0, c_KTB);
            c_CH8 = c_D3B.GetString(buf);
        }
		/// <summary>
		/// Character distance from c_VUG to the current position, minus c_KTB; for example,
		/// positions 50 and 40 with c_KTB 4 give 6.
		/// </summary>
		protected int c_BG8( int c_VUG , int c_KTB ) {
			return ( int )( this.c_VGX.GetCharacterPosition( ( uint )c_LE8.c_D57.Position ) - this.c_VGX.GetCharacterPosition( ( uint )c_VUG ) - c_KTB );
		}
        #endregion
        #region 水印

        /// <summary>
        /// 判断是否为水印
        /// </summary>
        /// <param name="sdp"></param>
        private bool IsWatermark(ShapeContainerRecord sdp)
        {
            // Reads property 896 as UTF-16 text and treats the shape as a watermark only when it
            // starts with one of the two names below.
            bool IsWater = false;
            byte[] wImage = sdp.c_WN7(896);
            if (wImage != null)
            {
                string content = System.Text.Encoding.Unicode.GetString(wImage);
                if (content.StartsWith("WordPictureWatermark") || content.StartsWith("PowerPlusWaterMarkObject"))
                {
                    IsWater = true;
                }
            }

            return IsWater;
        }
        /// <summary>
        /// A plain shape gets its anchor and float settings first, then line, fill and position
        /// formatting.
        /// </summary>
        private c_Z9A CreateShape( ShapeContainerRecord sdp , FileShapeAddress fspa ) {
			c_Z9A shape = new c_Z9A() ;
            SetFloatingProperties(fspa, shape, sdp);
            SetShapeFormat(shape, sdp);

			return shape ;
		}

        private c_V9A CreatePicture(ShapeContainerRecord sdp, FileShapeAddress fspa)
        {
            // Returns null when the shape holds no blip, and then no float settings or description
            // are set.
            BlipRecord blip = ShapeContainerRecord.c_XR7(sdp);
            c_V9A picture = null;
			if ( blip != null ) {
				try {
					// A blip of this kind with Compression equal to 0 is built from SavedData, and c_KDX is
					// set on the picture. All other blips use c_T0W.
					if( blip is MetafileBlipRecord && ( ( MetafileBlipRecord )blip ).Compression == 0 ) {
						//如果MetafileBlipRecord.Compression == 0而MetafileBlipRecord == c_AD2等，在引擎内部会去掉，图片的头，据说
						//是怕有些图片不能用图片的头解码 
						picture = new c_V9A( ( ( MetafileBlipRecord )blip ).SavedData ) ;
						picture.c_KDX  = true ;
					} else {
						picture = new c_V9A( blip.c_T0W ) ;
					}
                    // c_MDX is true only for image kinds C and G.
                    picture.c_MDX = blip.ImageKind.Equals(BlipImageKind.C) || blip.ImageKind.Equals(BlipImageKind.G);
				} catch(ArgumentException) {
					// Any ArgumentException from building the picture is replaced by one with a
					// fixed message.
					throw new ArgumentException("Document image format is incorrect.");
				}
                SetFloatingProperties(fspa, picture,sdp);
                SetPictureDescription(picture, sdp);
            }
			return picture ;
		}


       
        /// <summary>
        /// 设置浮动图形属性
        /// </summary>
        /// <param name="fspa"></param>
        /// <param name="shape"></param>
        /// <param name="sdp"></param>
        private void SetFloatingProperties(FileShapeAddress fspa, c_W9A shape , ShapeContainerRecord sdp ) {
			// Copies the anchor rectangle, origins and wrapping from the anchor record onto the
			// shape's c_NDX.
			shape.c_NDX.c_PYL = fspa.c_PYL ;
			shape.c_NDX.HorizontalOrigin = fspa.HorizontalOrigin ;
			shape.c_NDX.VerticalOrigin = fspa.VerticalOrigin ;
			shape.c_NDX.ShapeId = fspa.ShapeId ;
			shape.c_NDX.WrappingStyle = fspa.WrappingStyle ;
			shape.c_NDX.WrappingType = fspa.WrappingType ;
			shape.c_NDX.c_VQH = fspa.c_VQH ;
			shape.c_NDX.Left = fspa.Left ;
			shape.c_NDX.Right = fspa.Right ;
			shape.c_NDX.Bottom = fspa.Bottom ;
			shape.c_NDX.Top = fspa.Top ;
			shape.c_NDX.ShapeId = fspa.ShapeId ;
			shape.c_NDX.IsHeader = ( this is HeaderStoryReader ) ? true : false ;
			if( sdp.c_RDX != null ) {
				// Only values 1, 2 and 3 map to left, center and right; any other value leaves
				// c_PZW as it was.
				switch( sdp.c_RDX.HorizontalPosition ) {
				case 1 :
					shape.c_NDX.c_PZW = WordHorizontalAlignment.Left ;
					break ;
				case 2 :
					shape.c_NDX.c_PZW = WordHorizontalAlignment.Center ;
					break ;
				case 3 :
					shape.c_NDX.c_PZW = WordHorizontalAlignment.Right ;
					break ;
				default :
					break ;
				}
			}
			// uint.MaxValue is treated as an absent property here and in the methods below; when
			// absent, c_NZW is false, otherwise it is bit 0x20 of property 959.
			uint value = sdp.c_R6W( 959 ) ;
			if( value != uint.MaxValue ) {
				shape.c_NDX.c_NZW = ( value & 0x00000020 ) == 0x00000020 ;
			} else {
				shape.c_NDX.c_NZW = false ;
			}
		}

        /// <summary>
        /// 设置浮动图片的边线（如果图片有），大小，填充色等
        /// </summary>
        /// <param name="shape"></param>
        /// <param name="sdp"></param>
        private void SetShapeFormat(c_Z9A shape, ShapeContainerRecord sdp) {
            // Each property is copied only when present (not uint.MaxValue), so absent values keep
            // the shape's defaults.
            uint value = sdp.c_R6W(459);
            if (value != uint.MaxValue)
            {
                // The raw value is divided by 12700; for example 25400 gives a line width of 2.
                shape.c_BBB.LineWidth = (float)value / 12700f;
            }
            value = sdp.c_R6W(461);
            if (value != uint.MaxValue)
            {
                shape.c_BBB.LineStyle = (TextBoxLineStyle)value;
            }
            value = sdp.c_R6W(462);
            if (value != uint.MaxValue)
            {
                shape.c_BBB.LineDashing = (DashStyle)value;
            }
            value = sdp.c_R6W(133);
            if (value != uint.MaxValue)
            {
                shape.c_BBB.WrapType = (WrapType)value;
            }
            value = sdp.c_R6W(385);
            if (value != uint.MaxValue)
            {
                shape.c_BBB.FillColor = DocColors.FromColorRef(value);
            }
            value = sdp.c_R6W(448);
            if (value != uint.MaxValue)
            {
                shape.c_BBB.c_JZ3 = DocColors.FromColorRef(value);
            }
            value = sdp.c_R6W(447);
            // An absent property 447 reads as uint.MaxValue, which has bit 0x10 set, so the fill
            // color is kept; only a present value with the bit clear removes the fill.
            bool filled = (value & 0x00000010) == 0x00000010;
            if (!filled)
            {
                shape.c_BBB.FillColor = System.Drawing.Color.Empty;
            }
            value = sdp.c_R6W(511);
            if (value != uint.MaxValue)
            {
                // c_R53 is true when bit 0x08 of property 511 is clear.
                shape.c_BBB.c_R53 = (value & 0x00000008) == 0x00000000;
            }
            // Assigned without the presence check, so an absent property stores uint.MaxValue.
            shape.c_BBB.c_T53 = sdp.c_R6W(128);
            if (sdp.c_RDX != null)
            {
                if (sdp.c_RDX.HorizontalPosition != uint.MaxValue)
                {
                    shape.c_BBB.c_PZW = (WordHorizontalAlignment)sdp.c_RDX.HorizontalPosition;
                }
                if (sdp.c_RDX.VerticalPosition != uint.MaxValue)
                {
                    shape.c_BBB.c_QZW = (WordVerticalAlignment)sdp.c_RDX.VerticalPosition;
                }
                if (sdp.c_RDX.HorizontalRelativeTo != uint.MaxValue)
                {
                    shape.c_BBB.HorizontalOrigin = (HorizontalOrigin)sdp.c_RDX.HorizontalRelativeTo;
                }
                if (sdp.c_RDX.VerticalRelativeTo != uint.MaxValue)
                {
                    shape.c_BBB.VerticalOrigin = (VerticalOrigin)sdp.c_RDX.VerticalRelativeTo;
                }
            }
            value = sdp.c_R6W(129);
            if (value != uint.MaxValue)
            {
                shape.c_BBB.c_M2Y = value;
            }
            value = sdp.c_R6W(131);
            if (value != uint.MaxValue)
            {
                shape.c_BBB.c_L2Y = value;
            }
            value = sdp.c_R6W(130);
            if (value != uint.MaxValue)
            {
                shape.c_BBB.c_N2Y = value;
            }
            value = sdp.c_R6W(132);
            if (value != uint.MaxValue)
            {
                shape.c_BBB.c_O2Y = value;
            }
        }

        /// <summary>
        /// Switches the document to a text watermark first, then fills text, size, font and color
        /// from the shape properties that are present.
        /// </summary>
        private void LoadTextWatermark(ShapeContainerRecord sdp, WordDocument document)
        {
            // 解决水印信息
            document.c_LUW(WatermarkType.TextWatermark);
            TextWatermark wwTextWatermark = document.Watermark as TextWatermark;
            byte[] wImage = sdp.c_WN7(192);
            if (wImage != null)
            {
                string text = System.Text.Encoding.Unicode.GetString(wImage);
                wwTextWatermark.Text = text;
            }
            //<!--FontSize-->
            uint wTemp = sdp.c_R6W(195);
            if (wTemp != uint.MaxValue)
            {
                // The size is the high 16 bits of the value; for example 0x00240000 gives 36.
                wwTextWatermark.Size = (float)(wTemp >> 16);
            }
            //<!--FontName-->
            wImage = sdp.c_WN7(197);
            if (wImage != null)
            {
                wwTextWatermark.FontName = System.Text.Encoding.Unicode.GetString(wImage);
            }
            //<!--Color-->
            wTemp = sdp.c_R6W(385);
            if (wTemp != uint.MaxValue)
            {
                wwTextWatermark.Color = DocColors.FromColorRef(wTemp);
            }
            //<!--Semitransparent-->
            wTemp = sdp.c_R6W(386);
            // Semitransparent and Layout are only forced when their properties are absent; a
            // present value leaves the watermark's default.
            if (wTemp == uint.MaxValue)
                wwTextWatermark.Semitransparent = false;
            //<!--Layout-->
            wTemp = sdp.c_R6W(4);
            if (wTemp == uint.MaxValue)
                wwTextWatermark.Layout = WatermarkLayout.Horizontal;
        }

        /// <summary>
        /// Switches the document to a picture watermark; the image comes from the blip store and
        /// the size from the anchor.
        /// </summary>
        private void LoadPictureWatermark(ShapeContainerRecord sdp, WordDocument document, FileShapeAddress fspa)
        {
            document.c_LUW(WatermarkType.PictureWatermark);
            PictureWatermark wwPictureWatermark = document.Watermark as PictureWatermark;
            //<!--picutre data-->
            if (sdp.c_NJ7 > 0)
            {
                // c_NJ7 counts from 1, so for example 3 selects ChildRecords[2]; a value of 0
                // means no picture is loaded.
                int nImageSegment = sdp.c_NJ7 - 1;
                BlipStoreEntryRecord wPicture = c_QWW.DrawingGroup.BlipStore.ChildRecords[nImageSegment] as BlipStoreEntryRecord;
                if (wPicture != null && wPicture.Blip != null)
                {
                    Picture watermarkPicture = new Picture(document);
                    watermarkPicture.LoadImage(wPicture.Blip.c_T0W);
                    wwPictureWatermark.Picture = watermarkPicture;
                    wwPictureWatermark.c_R01 = sdp.c_NJ7;
                    UnitsConvertor convertor = c_RWA.Units;
                    _ = wwPictureWatermark.Picture;
                    float imageHeight = 15;
                    // The anchor height and width are divided by 15 before the pixel-to-point
                    // conversion.
                    wwPictureWatermark.c_O3X.Height = convertor.ConvertFromPixels((float)fspa.c_PYL / imageHeight, PrintUnits.Point);
                    wwPictureWatermark.c_O3X.Width = convertor.ConvertFromPixels((float)fspa.c_VQH / imageHeight, PrintUnits.Point);
                }
            }
            //褪色
            uint wTemp1 = sdp.c_R6W(265);
            uint wTemp2 = sdp.c_R6W(264);
            // Washout is true when either property 264 or 265 is present.
            wwPictureWatermark.Washout = !(wTemp1 == uint.MaxValue && wTemp2 == uint.MaxValue);//有值就为真
        }


        /// <summary>
        /// The description comes from property 897 as UTF-16 with all null characters removed; when
        /// absent, nothing is set.
        /// </summary>
        private void SetPictureDescription(c_V9A picture , ShapeContainerRecord sdp ) {
			byte[] data;
			data = sdp.c_WN7(897);
            if (data != null)
            {
                picture.c_QDX.c_UZW = System.Text.Encoding.Unicode.GetString(data).Replace("\0", string.Empty);
            }
		}

        #endregion

        
		#region 帧类型及大小
		/// <summary>
		/// Reads the piece and returns how far the iterator should move; it may drop the text, or
		/// cut it at the first special character and move the stream back.
		/// </summary>
		private int ReadText( int length ) {
			//这个方法在读取一个段落
			this.c_AK8( length ) ;
			if ( c_CH8.Length > 1 ) {
				int index  = -1 ;
				//括号
				if( c_CH8.Length > 10 && this.c_G4A.c_DY2 && this.c_G4A.PropertySprms[27139] == null) {
					c_CH8  = string.Empty ;
					return length ;
				}
				//杠线
				if( c_CH8.Length > 10 && IsRepeatedFiller()) {
					c_CH8  = string.Empty ;
					return length ;
				}
				
				// Leading null characters are counted before trimming so the returned count still
				// covers them.
				int leading = c_CH8.Length - c_CH8.TrimStart( '\0' ).Length ;
				c_CH8 = c_CH8.Trim( '\0' ) ;
				if ( ( index = c_CH8.IndexOfAny( DocSpecialCharacters.c_KK8 ) ) > NotFound ) {
					// A special character at index 0 is kept on its own, so c_CJ8 can classify it
					// as a one-character piece.
					if( index == 0 ) {
						index  = 1 ;
					}
					c_CH8  = c_CH8.Substring( 0 , index ) ;
					// Moves the stream back to just after the kept characters; for example, 20
					// Unicode bytes with no leading nulls and a terminator at index 3 move back 20
					// - 6 = 14 bytes and return 3.
					c_LE8.c_D57.Position -= length - ( leading + index )*c_T77 ;
					return leading + index ;
				}
			}
			return length ;
		}

        /// <summary>
        /// B8200范围内的结束符，
        /// </summary>
        /// <param name="length"></param>
        private int TrimAtTerminator(int length)
        {
            // Cuts c_CH8 before the first special character (keeping it when it is first), moves
            // the stream back to match, and returns the kept count or the unchanged length.
            int index = NotFound;
            if ((index = c_CH8.IndexOfAny(DocSpecialCharacters.c_KK8)) > NotFound)
            {
                if (index == 0)
                {
                    index = 1;
                }
                c_CH8 = c_CH8.Substring(0, index);
                c_LE8.c_D57.Position -= length - index * c_T77;
                length = index;
            }
            return length;
        }

		/// <summary>
		/// True when the text starts with a null character and every character after it is the
		/// same; for example, a null followed by ten hyphens.
		/// </summary>
		private bool IsRepeatedFiller() {
			bool result = false ;
			if ( c_CH8[ 0 ] == '\x000' ) {
				result = true ;
				for ( int i = 1 ; i < c_CH8.Length - 1 ; i++ ) {
					if ( c_CH8[ i ] != c_CH8[ i + 1 ] ) {
						result = false ;
						break ;
					}
				}
			}
			return result ;
		}
		#endregion

        #region 获取段落类型，长度 
        /// <summary>
        /// Returns the byte length of the next piece, or 0 with c_DH8 set to F or V; c_KJ8 is
        /// called before the continuation check so properties are refreshed first.
        /// </summary>
        private int GetTextLength() {
            //返回为段落的CP范围值，指向了文档的实体内容 
            long lCurPos;
            long lFCPos;
            lCurPos = c_LE8.c_D57.Position ;
            //如果判断开始位置为文档的末尾则返回，并判断类型为到达文档结尾，则开始尾和结束位置相等即数长度为0
            if ( c_RE8.IsAtStoryEnd( lCurPos ) ) {
				c_DH8  = ReaderElementType.F ;
                return 0 ;
			}
            //取对应c_LE8开始位置的CP范围
            lFCPos = c_KJ8( lCurPos ) ;
            //当前CP范围文件开始位置为文档中CHP的末尾则返回，并判断类型为到达文档结尾，则开始尾和结束位置相等即数长度为0
            if (c_RE8.IsRangeContinued(lCurPos))
            {
				c_DH8  = ReaderElementType.V ;
                return 0 ;
			}
			if ( lFCPos < 0L ) {
				c_DH8  = ReaderElementType.F ;
                return 0 ;
			}

            // A StoryReader with c_LK8 set returns zero length and plain type without reading.
            if ((object)this is StoryReader && ((object)this as StoryReader).c_LK8)
            {
                // detect whether this pce is the TOC-field end.
                c_DH8 = ReaderElementType.A;
                return 0;
            }
			
			// When table marks are loaded, the length can stop early at the nearest mark instead
			// of running to the boundary.
			if( tableMarks != null && tableMarks.Length > 0) {
				return GetLengthToMark( ( int )lCurPos , ( int )lFCPos ) ;
			} 
            
            //返回文件尾和文件头的间距
			return( int )( lFCPos - lCurPos ) ;
		}

		private bool IsMarked() {
			if ( this is EndnoteStoryReader ) return ( ( EndnoteStoryReader )this ).c_OK8 ;
			else return( this is FootnoteStoryReader && ( ( FootnoteStoryReader )this ).c_OK8 );
		}

		//按钮 
        private int GetControlLength(int start, int end)
        {
            int length = end - start;
            OrderedMap<int, FieldCharacter> plcf = c_PE8.c_VGX.FieldTables.GetFieldCharacters(c_Z1M);
            if (plcf != null)
            {
                int cp = c_BCX;
                var keys = new System.Collections.Generic.List<int>();
                foreach (int key in plcf.Keys)
                {
                    //前后大于当前位置的小节相同属性的段落
                    if (key >= cp || key <= end)
                        keys.Add(key);
                }
                if (keys.Count > 0)
                {
                    keys.Sort();
                    length = keys[0] - cp;
                    if (length == 0)
                        length = 1;                    
                }
            }
            
            return length;
        }
		
		private bool UpdateRowState( int length ) {
			isRowEnd  = false ;
			if( length < 0 ) {
				return false ;
			}
			if ( c_DH8 == ReaderElementType.M ) {
				tableLevel ++ ;
				isRowEnd  = true ;
			} else if ( c_DH8 == ReaderElementType.K ) {
				tableLevel  = 0 ;
			}
			if ( c_CH8 == string.Empty || IsRepeatedFiller() || ( c_CH8.Length > 10 && this.c_G4A.c_DY2 && this.c_G4A.PropertySprms[27139]==null) ) {
				c_CH8  = string.Empty ;
				return false ;
			}
			return true ;
		}
		
		private int GetMarkLength( int start , int limit ) {
			int cp = markAtStart ? currentMark.c_DCX : currentMark.c_UPW ;
			int markPos = ( int )c_PE8.c_VGX.GetFileOffset( ( uint )cp ) ;
			if( markPos > limit ) {
				markPos  = limit ;
			}
			return markPos - start ;
		}

		/// <summary>
		/// Returns the unchanged length when the peek finds nothing to read; otherwise it tries
		/// table border marks (inside tables) and then the nearest mark within the piece's
		/// character range.
		/// </summary>
		private int GetLengthToMark( long start , long end ) {
			currentMark  = null ;
			int length = ( int )( end - start ) ;
            // Peeking also updates tableLevel and isRowEnd, which FindTableBorderMark depends on.
            int textLength = PeekTextLength(length);
			if( textLength == NotFound ) {		//-1 
				//当前piece不是结束符 
				return length ;
			}
			int cpStart = c_BCX ;
			int cpEnd = cpStart + textLength ;
			if( c_FGX ) {
				//修正文中的表格线 
				FindTableBorderMark( cpStart , cpEnd ) ;
				// A border mark gives 0 when the piece is not a row end, and the full length when
				// it is.
				if( currentMark != null ) {
					if( ! isRowEnd ) {
						//表格处理时由表格处理解决 
						return 0 ;
					} else {
						//表格处理时由表格处理解决 
						return length ;
					}
				}
			}		
			FindNearestMark( cpStart , cpEnd ) ;
			if( currentMark != null ) {
				int cp = markAtStart ? currentMark.c_DCX : currentMark.c_UPW ;
				int markPos = ( int )c_PE8.c_VGX.GetFileOffset( ( uint )cp ) ;
				// The mark's file offset is clamped to the piece end; for example, start 1000, end
				// 1040 and a mark at offset 1020 give a length of 20.
				if( markPos > end ) {
					markPos  = ( int )end ;
				}
				length  = markPos - ( int )start ;
		}		
			return length ;
		}
		
		/// <summary>
		/// Takes the first mark whose start level equals tableLevel and whose span contains cp, or
		/// whose end level is one below it and ends at end or has no start; nothing matches unless
		/// isRowEnd is set.
		/// </summary>
		private void FindTableBorderMark( int cp , int end ) {		//调整文中的表格边框 
			int found  = -1 ;
			BookmarkInfo mark;
			for( int i = 0 , count  = tableMarks.Length ; i < count ; i ++ ) {
				mark  = tableMarks[ i ] ;
				if ( mark.FirstColumn == tableLevel && isRowEnd ) {
					if ( mark.c_DCX > cp || mark.c_UPW <= cp )	{
						continue ;
					}
					markAtStart  = true ;		//边框位置 
					found  = i ;
					break ;
				} else if( mark.LastColumn == tableLevel - 1 && isRowEnd ) {
					if( mark.c_UPW == end || mark.FirstColumn == NotFound ) {
						//要处理的LastColumn-1级别为PRM的表格尾 
						markAtStart  = false ;
						found  = i ;
						break ;
					}
				}
			}
			TakeMark( found ) ;
		}
		
		/// <summary>
		/// Scans both sides of every mark and takes the smallest position within start through end;
		/// sides set to int.MaxValue are skipped, and ties keep the side found first.
		/// </summary>
		private void FindNearestMark( int start , int end ) {		//调整文中的非表格线（内嵌） 
			int found  = -1 ;
			int   nearest  = int.MaxValue ;
			bool  useStart;
			BookmarkInfo mark;
			for( int i = 0 ; i < tableMarks.Length ; i ++ ) {
				mark  = tableMarks[ i ] ;		
				useStart  = true ;
				do {
					int cp  = useStart ? mark.c_DCX : mark.c_UPW ;
					if( cp != int.MaxValue && cp >= start && cp < nearest && cp <= end ) {
						nearest  = cp ;
						found  = i ;
						markAtStart  = useStart ;
					}
					if ( ! useStart ) {
						break ;
					}
					useStart  = false ;
				} while( true ) ;
			}
			TakeMark( found ) ;
		}
		
		/// <summary>
		/// Stores a copy as currentMark and then clears the taken side of the stored entry, so
		/// later searches skip it until c_SBX restores it.
		/// </summary>
		private void TakeMark( int index ) {
			if ( index != NotFound ) {
				BookmarkInfo mark  = tableMarks[ index ] ;
				currentMark  = mark.c_HBC() ;	// 防止外界修改
				if ( markAtStart ) {
					mark.c_DCX  = int.MaxValue ;
					mark.FirstColumn = NotFound ;
				} else {
					mark.c_UPW = int.MaxValue ;
					mark.LastColumn = NotFound ;
				}
			} else {
				currentMark  = null ;
			}
		}
		
		/// <summary>
		/// Reads and classifies the piece without consuming it: text, type and stream position are
		/// restored at the end, and only tableLevel and isRowEnd keep their updates.
		/// </summary>
		private int PeekTextLength( int length ) {
			isRowEnd  = false ;
			int textLength  = NotFound ;
			if ( length < 1 ) {
				return textLength ;
			}
			long lInitPos = c_LE8.c_D57.Position ;
			c_AK8( length ) ;
			c_CJ8() ;
			if ( c_DH8 == ReaderElementType.M ) {
				tableLevel ++ ;
				isRowEnd  = true ;
			} else if( c_DH8 == ReaderElementType.K ) {
				tableLevel  = 0 ;
			}
			if ( c_CH8 == string.Empty || IsRepeatedFiller()
				|| ( c_CH8.Length > 10 && this.c_G4A.c_DY2 && this.c_G4A.PropertySprms[27139]==null) ) {
				// Text that is empty, a repeated filler, or long unbracketed text gives NotFound,
				// so the caller reads the full length.
				textLength  = NotFound ;
			} else {
				TrimAtTerminator( length ) ;
				textLength  = c_CH8.Length ;
			}
			c_CH8  = string.Empty ;
			c_DH8  = ReaderElementType.A ;
			c_LE8.c_D57.Position = lInitPos ;
			return textLength ;
		}

		//括号 
		private int GetBracketLength( int length ) {
			int result  = length ;
			if( this.c_G4A.PropertySprms[27145] != null && length > 1 ) {
				long position  = c_LE8.c_D57.Position ;
				c_AK8( length ) ;
				if( c_CH8[ 0 ] == '(' ) {
					result  = 1 ;
				}
				c_LE8.c_D57.Position = position ;
				c_CH8  = string.Empty ;
			}
			return result ;
		}
		#endregion

        /// <summary>
        /// Word版本的判断
        /// </summary>
        private DocumentVersion GetDocumentVersion() {
			// For example, FIB 544 gives Word2000, 600 gives Word2003, and anything above 616
			// gives Word2007.
			int fib  = c_PE8.FileInfo.c_JB6 ;
			if( fib < FibWord2000 ) {
				return DocumentVersion.Word97 ;
			}
			if( fib == FibWord2000 ) {
				return DocumentVersion.Word2000 ;
			}
			if( fib <= FibWord2002 ) {
				return DocumentVersion.Word2002 ;
			}
			if( fib <= FibWord2003 ) {
				return DocumentVersion.Word2003 ;
			}
			return DocumentVersion.Word2007 ;
		}


    }
}
