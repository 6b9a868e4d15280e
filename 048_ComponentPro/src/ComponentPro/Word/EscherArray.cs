/*
 * Models a tree of drawing records and the drawing data of a Word document built from it.
 * EscherContainer keeps its children in an EscherRecordList, which reads records from a stream
 * until a byte length is used up and writes them back in order; its recursive helpers find,
 * renumber, remove and clone shapes depth-first. EscherDrawingData owns one drawing group
 * container (cluster table and blip store) and a list of drawing containers, each preceded in the
 * stream by one byte giving its DrawingPart. On load it indexes shapes by id in ShapesById and
 * attaches blips from a second stream. On save it rebuilds the cluster table before writing the
 * group container and then each drawing. The remaining classes are fixed-layout binary pieces: a
 * blip header, a file id cluster and simple shape properties.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace ComponentPro.Word
{
	/// <summary>
	/// A record whose body is a list of child records; reading and writing the body go through that
	/// list, and most members walk the child tree depth-first.
	/// </summary>
	internal class EscherContainer : EscherRecord
	{
		/// <summary>
		/// Set to null by c_ZNB when empty, so Children can be null after a release.
		/// </summary>
		private EscherRecordList children;

		internal EscherRecordList Children { get { return children; } }

		/// <summary>
		/// Leaves the header untouched; only the typed constructor below marks the header as a
		/// container and stores the record type that FindRecord compares against.
		/// </summary>
		internal EscherContainer()
		{
			this.children = new EscherRecordList();
		}

		internal EscherContainer(OfficeArtRecordType id)
		{
			children = new EscherRecordList();
			c_J5O.IsContainer = true;
			c_J5O.c_RJA = id;
		}

		/// <summary>
		/// Depth-first removal of the first ShapeContainerRecord whose id matches; stops at the first match and
		/// returns whether anything was removed.
		/// </summary>
		internal static bool RemoveShape(EscherContainer container, int shape_id)
		{
			bool found = false;
			EscherRecord shape = null;
			for (int c = 0, tmp = container.Children.Count; c < tmp; c++)
			{
				shape = container.Children[c] as EscherRecord;
				if (found) break;
                if (shape is ShapeContainerRecord)
                {
                    // A shape container with another id is skipped by continue, so its own
                    // children are never searched for the id.
                    if (((ShapeContainerRecord)shape).c_K0W.c_SZW != shape_id) continue;
                    // The loop breaks right after this removal, so the cached count tmp is never
                    // used against the shortened list.
                    container.Children.Remove(shape);
                    found = true;
                    break;
                }
                // A nested hit sets found, and the check at the top of the next pass ends the
                // loop.
                if (shape is EscherContainer) found = EscherContainer.RemoveShape((EscherContainer)shape, shape_id);
            }
            return found;
        }

		/// <summary>
		/// Threads four counters by reference through the whole tree, so numbering keeps rising
		/// across nested containers in child order: shape records get ids from AssignShapeId,
		/// options records move drawing_ptr on, and client textbox records take its current value.
		/// </summary>
		internal void RenumberShapes(TextBoxList bookmarks, ref int sp_recno, ref int textbox_scr_recno, ref int drawing_ptr, ref int bookmark_recno)
		{
			EscherRecord e = null;
			for (int c = 0, tmp = this.Children.Count; c < tmp; c++)
			{
                e = this.Children[c] as EscherRecord;
                if (e is OfficeArtShapeRecord)
                {
                    OfficeArtShapeRecord a = (OfficeArtShapeRecord)e;
                    this.AssignShapeId(a, bookmarks, ref sp_recno, ref textbox_scr_recno, ref bookmark_recno);
                }
                if (e is ShapeOptionsRecord) this.UpdateDrawingPointers((ShapeOptionsRecord)e, ref drawing_ptr);
                // Gets the pointer as left by the latest options record met earlier in the walk,
                // so child order decides which value it receives.
                if (e is ClientTextboxRecord) ((ClientTextboxRecord)e).c_QE7 = drawing_ptr;
                if (e is EscherContainer) ((EscherContainer)e).RenumberShapes(bookmarks, ref sp_recno, ref textbox_scr_recno, ref drawing_ptr, ref bookmark_recno);
            }
        }

		/// <summary>
		/// Returns the id from the first OfficeArtShapeRecord found depth-first, or 0 when none exists, so an id
		/// of 0 cannot be told apart from no shape.
		/// </summary>
		internal int GetFirstShapeId()
		{
			int shape_id = 0;
			EscherRecord e = null;

			for (int c = 0, tmp = this.Children.Count; c < tmp; c++)
			{
				e = this.Children[c] as EscherRecord;
				if (shape_id != 0) break;
                if (e is OfficeArtShapeRecord)
                {
                    shape_id = ((OfficeArtShapeRecord)e).c_SZW;
                    break;
                }
                // A nested non-zero result stops the loop through the check at its top.
                if (e is EscherContainer) shape_id = ((EscherContainer)e).GetFirstShapeId();
            }

			return shape_id;
		}

		/// <summary>
		/// Same depth-first walk as GetFirstShapeId, but writes new_id into the first shape record
		/// found; false means the subtree has none. CopyShape uses it to give a cloned shape its
		/// new id.
		/// </summary>
		internal bool SetFirstShapeId(int new_id)
		{
			bool fixed_ = false;
			EscherRecord e = null;

			for (int c = 0, tmp = this.Children.Count; c < tmp; c++)
			{
				e = this.Children[c] as EscherRecord;
				if (fixed_) break;
                if (e is OfficeArtShapeRecord)
                {
                    ((OfficeArtShapeRecord)e).c_SZW = new_id;
                    fixed_ = true;
                    break;
                }
                if (e is EscherContainer) fixed_ = ((EscherContainer)e).SetFirstShapeId(new_id);
            }

			return fixed_;
		}

		/// <summary>
		/// Looks only at direct children and returns the first whose header record type matches, or
		/// null.
		/// </summary>
		internal EscherRecord FindRecord(OfficeArtRecordType recordType)
		{
			for(int x = 0; x < this.children.Count; x++)
			{
				EscherRecord o = this.children[x] as EscherRecord;
				if (o.c_J5O.c_RJA == recordType) return o;
			}

			return null;
		}

        /// <summary>
        /// Matches the exact runtime type, so a child of a derived type is not returned.
        /// </summary>
        internal EscherRecord FindRecordOfType(Type type)
		{
			for(int x = 0; x < this.children.Count; x++)
			{
				EscherRecord o = this.children[x] as EscherRecord;
				if (o.GetType() == type) return o;
			}

			return null;
		}

		/// <summary>
		/// Returns the container that holds the given one as a direct child, comparing by reference
		/// and searching depth-first; null when it is not in this subtree.
		/// </summary>
		internal EscherContainer FindParent(EscherContainer container)
		{
			for(int x = 0; x < this.children.Count; x++)
			{
				EscherContainer o = this.children[x] as EscherContainer;
				if (o == container) return this;

				if(o != null)
				{
					EscherContainer result = o.FindParent(container);
					if(result != null) return result;
				}
			}

			return null;

		}

		/// <summary>
		/// The body length comes from the header's c_QYB, and c_ZE7 below writes the same list
		/// back.
		/// </summary>
		protected override void c_YE7(Stream data)
		{
			children.Read(data, c_J5O.c_QYB);
		}

		protected override void c_ZE7(Stream data)
		{
			children.Write(data);
		}

		/// <summary>
		/// Deep copy: a fresh record is built from this header, then a clone of every child is
		/// added to it in order, which assumes CreateRecord yields an EscherContainer.
		/// </summary>
		internal override EscherRecord c_HBC()
		{
			// clone construct independent part of the object like escher
			EscherRecord clone = c_J5O.CreateRecord();
			EscherRecord e;
			// get all subordinated records and clone them as well
			foreach (object item in this.Children)
			{
				EscherRecord o = item as EscherRecord;
				e = o.c_J5O.CreateRecord();
				e.c_J5O = o.c_J5O.c_HBC();
				((EscherContainer)clone).Children.Add(o.c_HBC());
			}
			return clone;
		}

		/// <summary>
		/// Calls c_GF7 only on shape containers flagged IsOle; shape containers are not descended
		/// into, only other containers are.
		/// </summary>
		internal void UpdateShapes()
		{
			EscherRecord e = null;
			for (int c = 0, tmp = this.Children.Count; c < tmp; c++)
			{
				e = this.Children[c] as EscherRecord;
                if (e is ShapeContainerRecord)
                {
                    if (((ShapeContainerRecord)e).c_K0W.IsOle)
                    {
                        ShapeContainerRecord a = (ShapeContainerRecord)e;
                        a.c_GF7();
                    }
                }
                else if (e is EscherContainer)
                    ((EscherContainer)e).UpdateShapes();
            }
        }

		/// <summary>
		/// Gives properties 0x0080 and 0x010B the current drawing_ptr, stepping it by 0x10000 at
		/// most once per options record. From 0x10000 with both present (type YC) the pointer
		/// becomes 0x20000 and both properties get 0x20000, because prev no longer equals it; with
		/// only 0x010B the step happens there instead.
		/// </summary>
		private void UpdateDrawingPointers(ShapeOptionsRecord properties, ref int drawing_ptr)
		{
			int prev = drawing_ptr;
			c_J8A pid = null;
			if (properties.c_SMG.ContainsKey(0x0080))
			{
				pid = properties.c_SMG[0x0080] as c_J8A;
				drawing_ptr = drawing_ptr + 0x10000; // spdata id scr
				pid.c_GBC = (uint)drawing_ptr;
			}
			// The cast to ShapeContainerRecord yields null on other containers, so this branch assumes
			// RenumberShapes runs on a ShapeContainerRecord whenever 0x010B is present.
			if (properties.c_SMG.ContainsKey(0x010B) && ((this as ShapeContainerRecord).c_K0W.c_GXA == c_BAB.YC))
			{
				pid = properties.c_SMG[0x010B] as c_J8A;
				if (prev == drawing_ptr) drawing_ptr = drawing_ptr + 0x10000; // spdata id scr
				pid.c_GBC = (uint)drawing_ptr;
			}
			// Property 0x008A is dropped from the table whenever it is present.
			if (properties.c_SMG.ContainsKey(0x008A))
			{
				pid = properties.c_SMG[0x008A] as c_J8A;
				properties.c_SMG.Remove(0x008A);
			}
		}

		private void AssignShapeId(OfficeArtShapeRecord data, TextBoxList bookmarks, ref int sp_recno, ref int textbox_scr_recno, ref int bookmark_recno)
		{
            // Shapes of type ZC take ids from the separate textbox counter and never use a
            // bookmark slot.
            if (data.c_GXA == c_BAB.ZC)
            {
                data.c_SZW = textbox_scr_recno;
                textbox_scr_recno = textbox_scr_recno + 1;
                return;
            }
            // Post-increment: with sp_recno at 1025 this shape gets 1025 and the next one 1026.
            data.c_SZW = sp_recno;
            sp_recno = sp_recno + 1;
            // A bookmark slot is consumed only for a ShapeContainerRecord that has a c_H0W record and either a
            // non-null c_QE7 on it or type YC; bookmark_recno must stay below the bookmark count
            // or the indexer fails.
            if (bookmarks != null)
                if (this is ShapeContainerRecord && ((ShapeContainerRecord)this).c_H0W != null)
                    if (((ShapeContainerRecord)this).c_H0W.c_QE7 != null || ((ShapeContainerRecord)this).c_K0W.c_GXA == c_BAB.YC)
                        if (bookmarks.Count > 0)
                        {
                            bookmarks[bookmark_recno].ShapeId = data.c_SZW;
                            bookmark_recno = bookmark_recno + 1;
                        }
        }

		/// <summary>
		/// Release step: an empty child list is set to null; otherwise every child is released in
		/// turn while the list itself is kept.
		/// </summary>
		internal override void c_ZNB()
		{
			if (this.children == null || this.children.Count == 0)
			{
				this.children = null;
				return;
			}

			object e = null;
			for (int c = 0, tmp = this.children.Count; c < tmp; c++)
			{
				e = this.children[c];
				if (e is EscherContainer) (e as EscherContainer).c_ZNB();
				else if (e is EscherRecord) (e as EscherRecord).c_ZNB();
				else if (e is BinaryRecord) (e as BinaryRecord).c_ZNB();
			}
		}
	}

	/// <summary>
	/// Holds records as object; the walks in this document cast each element to EscherRecord.
	/// </summary>
	internal class EscherRecordList : List<object>
	{
        internal EscherRecordList()
		{}

		// write to stream and return bytes written
		internal int Write(Stream stream)
		{
			long pos = stream.Position;
			foreach (EscherRecord os in this)
			{
				// Each record goes out through GetDataLength, and the count returned comes from
				// the change in stream position, not from that call's result.
				os.GetDataLength(stream);
			}
			return (int)(stream.Position - pos);
		}

		internal void Read(Stream stream, int length)
		{
			// The bound is checked before each read, so a record that starts inside the range is
			// read whole. From position 100 with length 40, reading stops once the position
			// reaches 140 or the stream ends.
			long read = stream.Position + length;
			while (stream.Position < read && stream.Position < stream.Length)
			{
				EscherRecord she = EscherRecordHeader.ReadRecord(stream);
				// A null result is not added to the list.
				if (she != null) this.Add(she);
			}
		}
	}

	internal class EscherDrawingData
	{
		/// <summary>
		/// SPID_BLOCK (1024) is the patriarch id of the main drawing and the step used in
		/// RebuildDgg's c_BJ7. SPID_HEAD_DG (2048) is the header patriarch id that RebuildDgg
		/// removes.
		/// </summary>
		const int TYPE_MAIN = 0x1;
		const int TYPE_HEADER = 0x2;
		const int SPID_BLOCK = 0x400;
		const int SPID_HEAD_DG = 0x800;
		const int SPID_HEAD_DG_NEXT = SPID_HEAD_DG + 2;
		const int SPID_MAX = SPID_HEAD_DG_NEXT + 1024;

		private Dictionary<int, EscherContainer> shapesById;
		internal DrawingGroupContainerRecord GroupContainer;
		internal EscherRecordList Drawings;
		private ShapeContainerRecord firstShape;
		/// <summary>
		/// Created on first access; Release sets it back to null, so the next access starts with an
		/// empty index.
		/// </summary>
		internal Dictionary<int, EscherContainer> ShapesById
		{
			get
			{
				if (this.shapesById == null)
				{
					this.shapesById = new Dictionary<int, EscherContainer>();
				}
				return this.shapesById;
			}
		}

		/// <summary>
		/// Cached once a shape is found; a null result is looked up again on every access.
		/// </summary>
		internal ShapeContainerRecord FirstShape
		{
			get
			{
				if (firstShape == null) firstShape = this.GetFirstShape();
				return firstShape;
			}
		}

		/// <summary>
		/// Always starts with a new group container holding an empty blip store and no drawings, so
		/// AddShape and SaveDrawing can run without a prior Read.
		/// </summary>
		internal EscherDrawingData()
		{
			this.Drawings = new EscherRecordList();
			CreateDgg();
		}

		internal EscherDrawingData(Stream ms_mlcpy, Stream blipStream, int offset, int length)
			: this()
		{
			ms_mlcpy.Position = offset;
			// A length of zero keeps the empty defaults from the parameterless constructor.
			if (length != 0)
				this.Read(ms_mlcpy, length, blipStream);
		}

		/// <summary>
		/// Expected layout: one group container, then for each drawing a single DrawingPart byte
		/// followed by a drawing container, until length bytes from the start position are used.
		/// Any other record in either place throws ArgumentException.
		/// </summary>
		internal void Read(Stream ms_mlcpy, int length, Stream blipStream)
		{
			long read_sofar_position = ms_mlcpy.Position + length;
			// Process DGG Container
			this.GroupContainer = EscherRecordHeader.ReadRecord(ms_mlcpy) as DrawingGroupContainerRecord;
			if (this.GroupContainer == null)
				throw new ArgumentException("First Escher record is not DggContainer.");

			// Process rest of content
			while (ms_mlcpy.Position < read_sofar_position)
			{
				int di = ms_mlcpy.ReadByte();
				DrawingContainerRecord dg = EscherRecordHeader.ReadRecord(ms_mlcpy) as DrawingContainerRecord;
				if (dg == null)
					throw new ArgumentException("Expected DgContainer records only.");

				dg.DrawingPart = (DrawingPart)di;
				this.Drawings.Add(dg);
			}

			// Runs only after every drawing has been added, because indexing a group shape calls
			// FindParent across all Drawings.
			this.IndexShapes();
			this.LoadBlips(blipStream);
		}

		internal void LoadBlips(Stream blipStream)
		{
			foreach (DrawingContainerRecord subdraw in this.Drawings)
			{
				LoadBlips(subdraw, blipStream);
			}
		}

		/// <summary>
		/// Blip store entries are written through c_FOB; any other child of the store is written as
		/// a normal record.
		/// </summary>
		internal void WriteBlips(Stream data)
		{
			if (this.GroupContainer != null && this.GroupContainer.BlipStore != null)
			{
				EscherRecord e = null;
				for (int c = 0, tmp = this.GroupContainer.BlipStore.Children.Count; c < tmp; c++)
				{
					e = this.GroupContainer.BlipStore.Children[c] as EscherRecord;
					if (e is BlipStoreEntryRecord) (e as BlipStoreEntryRecord).c_FOB(data);
					else e.GetDataLength(data);
				}
			}
		}

		/// <summary>
		/// Returns 0 and writes nothing when there is no group container; otherwise returns the
		/// bytes written.
		/// </summary>
		internal uint SaveDrawing(Stream stream)
		{
			if (this.GroupContainer == null) return 0;
			long pos = stream.Position;

			// The cluster table and counters are rebuilt first because they are written as part of
			// the group container. The drawings then follow in the same part-byte-then-record
			// layout that Read expects.
			RebuildDgg();
			WriteDgg(stream);
			WriteDrawings(stream);

			return (uint)(stream.Position - pos);
		}

		/// <summary>
		/// Only StoryType.A (main drawing) and StoryType.C (header drawing) are accepted;
		/// GetDrawingType throws for any other story. Both drawings are created first if absent,
		/// then the shape is appended to the chosen drawing's shape group, its blips are registered
		/// and its ids are indexed.
		/// </summary>
		internal void AddShape(StoryType documentPart, EscherRecord shape)
		{
			// init drawing_dgg if its not set once
			if (this.GroupContainer == null) this.CreateDgg();
			this.EnsureDrawings();
			DrawingPart drawingType = GetDrawingType(documentPart);
			DrawingContainerRecord drawing = GetDrawing(drawingType);
            drawing.ShapeGroup.Children.Add(shape);
			this.RegisterBlips(shape as EscherContainer);
            this.IndexShapes(shape as EscherContainer);
        }

        /// <summary>
        /// Returns the first drawing with that part, or null.
        /// </summary>
        internal DrawingContainerRecord GetDrawing(DrawingPart drawingType)
		{
			DrawingContainerRecord draw = null;
			// iterate over all subordinated Drawings to find desired one
			foreach (DrawingContainerRecord drawing in this.Drawings)
			{
				if (drawing.DrawingPart == drawingType)
				{
					draw = drawing;
					break;
				}
			}

			return draw;
		}

		internal void CheckHeaderDrawing()
		{
		}

		/// <summary>
		/// Assumes the header drawing sits at index 1, where EnsureDrawings puts it when it creates
		/// both. Any other part in that slot throws, and with one drawing or none nothing happens.
		/// </summary>
		internal void RemoveHeaderDrawing()
		{
			if (this.Drawings.Count > 1)
			{
				DrawingContainerRecord draw = Drawings[1] as DrawingContainerRecord;
				if (draw.DrawingPart == DrawingPart.B)
				{
					this.Drawings.RemoveAt(1);
				}
				else
					throw new ArgumentException("Expected header drawing, but got something else.");
			}
		}

		/// <summary>
		/// Asks each drawing in order and returns the first non-null parent.
		/// </summary>
		internal EscherContainer FindParent(EscherContainer container)
		{
			EscherContainer result = null;
			foreach(EscherContainer drawing in this.Drawings)
			{
				result = drawing.FindParent(container);
				if(result != null) break;
			}

			return result;
		}

		/// <summary>
		/// The id must belong to a shape in one of the drawings, since FindShape's result is used
		/// directly.
		/// </summary>
		internal int GetBreakCode(int id)
		{
			return FindShape(id).c_QE7;
		}

		internal void SetBreakCode(int id, int break_code)
		{
			ShapeContainerRecord o = FindShape(id);
			o.c_QE7 = break_code;
		    // The client textbox child, found by record type O, gets the same value so the two
		    // stay in step.
		    ClientTextboxRecord secondary = o.FindRecord(OfficeArtRecordType.O) as ClientTextboxRecord;
			if (secondary != null) secondary.c_QE7 = break_code;
		}

		internal EscherContainer GetShape(int id)
		{
			ShapeContainerRecord o = FindShape(id);
			if (o == null) return null;

			// check if its a canvas so return contained items else return item
			if (o.c_K0W.c_GXA == 0 && o.c_K0W.IsGroup == true)
				return FindParent(o);

			return o;
		}

		/// <summary>
		/// Searches the drawings in list order and returns the first shape container holding a
		/// shape record with that id.
		/// </summary>
		internal ShapeContainerRecord FindShape(int id)
		{
			ShapeContainerRecord result = null;

			foreach (EscherContainer dg in this.Drawings)
			{
				result = FindShapeIn(dg, id);
				if (result != null) break;
			}

			return result;
		}

		internal c_BAB GetShapeType(ShapeContainerRecord shape)
		{
			return shape.c_K0W.c_GXA;
		}

		/// <summary>
		/// Finds a free id in the target document by counting up from MasterIDNew while the
		/// target's ShapesById holds it. With 1025 and 1026 taken, 1025 becomes 1027; if 1025 is
		/// free it stays 1025.
		/// </summary>
		internal int CopyShape(WordDocument wb, StoryType pt, int ID, int MasterIDNew)
		{
			EscherContainer original = null;
			if (wb.c_QWW.ShapesById.ContainsKey(MasterIDNew))
			{
				original = wb.c_QWW.ShapesById[MasterIDNew];
			}

			while (original != null)
			{
				if (!wb.c_QWW.ShapesById.ContainsKey(MasterIDNew)) break;
				original = wb.c_QWW.ShapesById[MasterIDNew];
				MasterIDNew++;
			}

			// An id not indexed in this instance gives -1, and nothing is cloned or added.
			if (!this.ShapesById.ContainsKey(ID)) return -1;

            // The clone gets the free id on its first shape record and is passed with the story
            // type to the target's c_MG7.
            var master = (EscherContainer)this.ShapesById[ID].c_HBC();
			master.SetFirstShapeId(MasterIDNew);
			wb.c_QWW.c_MG7(pt, master);

			return MasterIDNew;
		}

		internal void UpdateShapes()
		{
			foreach (EscherContainer drawing in this.Drawings)
			{
				drawing.UpdateShapes();
			}
		}

		// Unlink external drawing object
		internal void RemoveShape(int id, bool headers)
		{
			// headers selects the header drawing; otherwise the main drawing is searched.
			DrawingContainerRecord draw = GetDrawing((headers == false) ? DrawingPart.A : DrawingPart.B);
			bool found = false;
			EscherRecord shape = null;
			// The index entry is removed first, whether or not a matching record is found below.
			ShapesById.Remove(id);

			// Only top-level ShapeContainerRecord children are compared here; nested containers are searched
			// through EscherContainer.RemoveShape.
			for (int c = 0, tmp = draw.Children.Count; c < tmp; c++)
			{
				if (found == true)return;
				shape = draw.Children[c] as EscherRecord;
                if (shape is ShapeContainerRecord)
                {
                    if (((ShapeContainerRecord)shape).c_K0W.c_SZW == id)
                    {
                        draw.Children.Remove(shape);
                        found = true;
                    }
                }
                else if (shape is EscherContainer)
                    found = EscherContainer.RemoveShape((EscherContainer)shape, id);
            }
        }

		/// <summary>
		/// id counts from 1 and targets the first blip store container with at least id entries;
		/// later entries each move down one position.
		/// </summary>
		internal void RemoveBlip(int id)
		{
			foreach (EscherRecord shape in this.GroupContainer.Children)
			{
				if (shape is BlipStoreContainerRecord && id <= (shape as BlipStoreContainerRecord).Children.Count)
				{
					(shape as BlipStoreContainerRecord).Children.RemoveAt(id - 1);
					break;
				}
			}
		}

		/// <summary>
		/// Only c_T0W of the new entry's blip is copied into the existing entry at 1-based position
		/// id (id 3 is index 2); the rest of the stored entry is kept.
		/// </summary>
		internal void ReplaceBlip(int id, BlipStoreEntryRecord bse)
		{
			foreach (EscherRecord shape in this.GroupContainer.Children)
			{
				if (shape is BlipStoreContainerRecord && id <= (shape as BlipStoreContainerRecord).Children.Count)
				{
					(((BlipStoreContainerRecord)shape).Children[id - 1] as BlipStoreEntryRecord).Blip.c_T0W = bse.Blip.c_T0W;
					break;
				}
			}
		}

		// Return the first top-level shape of the main drawing
		internal ShapeContainerRecord GetFirstShape()
		{
			// Only direct children of the main drawing are checked, not shapes inside its shape
			// group.
			DrawingContainerRecord draw = GetDrawing(DrawingPart.A);
			if (draw != null)
			{
				foreach (EscherRecord shape in draw.Children)
				{
                    if (shape is ShapeContainerRecord)
                        return (shape as ShapeContainerRecord);
                }
			}
			return null;
        }

		/// <summary>
		/// id counts from 1; an id above the store's entry count, or an entry without a blip, gives
		/// false.
		/// </summary>
		internal bool HasBlip(int id)
		{
			bool isPresent = false;

			if (this.GroupContainer.BlipStore != null)
			{
				BlipStoreContainerRecord List = this.GroupContainer.BlipStore;
				if (List.Children.Count >= id)
				{
					BlipStoreEntryRecord it = (BlipStoreEntryRecord)List.Children[id - 1];
					if (it.Blip != null)
					{
						isPresent = true;
					}
				}
			}

			return isPresent;
		}

		private void LoadBlips(EscherContainer container, Stream stream)
		{
			for (int i = 0; i < container.Children.Count; ++i)
			{
				EscherRecord obj = container.Children[i] as EscherRecord;
				if (obj is ShapeContainerRecord)
				{
					ShapeContainerRecord shape = obj as ShapeContainerRecord;
					if (shape.c_K0W != null)
					{
						// A zero-based store index from the shape's properties; a negative result
						// means the shape has no blip.
						int idx = this.GetBlipIndex(shape);
						if (idx >= 0)
						{
							BlipStoreEntryRecord bse = this.GroupContainer.BlipStore.Children[idx] as BlipStoreEntryRecord;
							// Load BLIP data
							bse.c_TYB(stream);
							shape.c_M0W = bse;
						}
					}
				}
				// Shape containers are descended into as well, so nested shapes in groups get
				// their blips.
				if (obj is EscherContainer)
				{
					this.LoadBlips(obj as EscherContainer, stream);
				}
			}
		}

		// Rebuild DGG
		private void RebuildDgg()
		{
			DrawingGroupRecord s = this.GroupContainer.DrawingGroup;
			int Save = 0;
			s.Clusters.Clear();

			for (int i = 0; i < Drawings.Count; i++)
			{
				DrawingContainerRecord draw = Drawings[i] as DrawingContainerRecord;
				draw.c_HG7();
				// A shape count of 1 or less means only the patriarch remains in the header
				// drawing.
				if (draw.DrawingPart == DrawingPart.B && draw.Drawing.ShapeCount <= 1) // header drawing
				{
					RemoveShape(SPID_HEAD_DG, true);// remove from DG1
					Drawings.RemoveAt(i);// table empty - don't save
					i--; // step back, otherwise we're missing one iteration which leaves spids in dgg
					Save--;
				}
				else
				{
					int cluster = CountShapes(draw.ShapeGroup);
					this.GroupContainer.DrawingGroup.Clusters.Add(new c_F8A(draw.Drawing.DrawingId, cluster + 1));
					Save += cluster + 1;
				}
			}

			// With two drawings, c_BJ7 becomes 3 * 1024 + 2 = 3074, the same value as SPID_MAX;
			// with one it is 2050.
			s.c_AJ7 = Drawings.Count;
			s.c_WH7 = Save;
			s.c_BJ7 = (Drawings.Count + 1) * SPID_BLOCK + 2;
		}

		private void WriteDgg(Stream stream)
		{
			this.GroupContainer.GetDataLength(stream);
		}

		private void WriteDrawings(Stream stream)
		{
			foreach (DrawingContainerRecord MainDrawing in this.Drawings)
			{
				stream.WriteByte((byte)MainDrawing.DrawingPart);
				MainDrawing.GetDataLength(stream);
			}
		}

		/// <summary>
		/// The main drawing (id 1, patriarch 1024) is created before the header drawing (id 2,
		/// patriarch 2048), which puts the header at index 1 when neither existed.
		/// </summary>
		internal void EnsureDrawings()
		{
			if (GetDrawing(DrawingPart.A) == null)
				CreateDrawing(DrawingPart.A, 1, SPID_BLOCK);
			if (GetDrawing(DrawingPart.B) == null)
				CreateDrawing(DrawingPart.B, 2, SPID_HEAD_DG);
		}

		/// <summary>
		/// Replaces any existing group container with one holding a fresh group record and an empty
		/// blip store.
		/// </summary>
		private void CreateDgg()
		{
			this.GroupContainer = new DrawingGroupContainerRecord();
			DrawingGroupRecord dgg = new DrawingGroupRecord();
			this.GroupContainer.Children.Add(dgg);
			this.GroupContainer.Children.Add(new BlipStoreContainerRecord());
		}

		// New minimal drawing container
		private void CreateDrawing(DrawingPart drawingType, int count, int master_id)
		{
			DrawingContainerRecord drawing = new DrawingContainerRecord();
			drawing.DrawingPart = drawingType;
			this.Drawings.Add(drawing);

			DrawingRecord dg = new DrawingRecord();
			dg.DrawingId = count;
			dg.ShapeCount = 1;
			dg.LastShapeId = master_id;
			drawing.Children.Add(dg);

			ShapeGroupContainerRecord spgr = new ShapeGroupContainerRecord();
			drawing.Children.Add(spgr);

			ShapeContainerRecord sp = new ShapeContainerRecord();
			spgr.Children.Add(sp);

			ShapeGroupRecord spd = new ShapeGroupRecord();
			sp.Children.Add(spd);

			OfficeArtShapeRecord prop = new OfficeArtShapeRecord();
			prop.c_SZW = master_id;
			prop.IsGroup = true;
			prop.IsPatriarch = true;
			prop.c_GXA = c_BAB.OD;
			sp.Children.Add(prop);

			// Dictionary.Add throws if this id is already indexed, so a drawing with an existing
			// patriarch id cannot be created twice.
			this.ShapesById.Add(sp.c_K0W.c_SZW, sp);

			// Only the part whose value is 0 gets a background shape, placed directly in the
			// drawing rather than in its shape group.
			if (drawingType == 0)
			{
				ShapeContainerRecord background = new ShapeContainerRecord();
				drawing.Children.Add(background.c_F6W());
				// The background shape is indexed under its own id.
				this.ShapesById.Add(background.c_K0W.c_SZW, background);
			}

			// Appended last, after the shape group and any background shape.
			drawing.Children.Add(new c_Q9A());
		}

		/// <summary>
		/// Returns the container that directly holds the matching shape record. If that container
		/// is not a ShapeContainerRecord the result is null, and the caller goes on searching the
		/// remaining children.
		/// </summary>
		private static ShapeContainerRecord FindShapeIn(EscherContainer container, int id)
		{
			EscherRecord shape = null;

			for (int c = 0, tmp = container.Children.Count; c < tmp; c++)
			{
				shape = container.Children[c] as EscherRecord;
                if (shape is OfficeArtShapeRecord)
                {
                    OfficeArtShapeRecord prop = shape as OfficeArtShapeRecord;
                    if (prop.c_SZW == id)
                        return container as ShapeContainerRecord;
                }
                else if (shape is EscherContainer)
                {
                    ShapeContainerRecord result = FindShapeIn(shape as EscherContainer, id);
                    if (result != null) return result;
                }
            }

			return null;
		}

		// Add the shape's BLIP to the global picture store
		private void RegisterBlip(ShapeContainerRecord shape)
		{
			if (shape.c_F5Z && shape.c_NJ7 != -1)
				return;

			// The stored number is the store's new count, which is the 1-based position of the
			// entry just added: with two entries before, it is 3. GetBlipIndex subtracts 1 when
			// reading it back.
			if (shape.c_M0W != null)
			{
				if (this.GroupContainer.BlipStore == null) this.GroupContainer.Children.Add(new BlipStoreContainerRecord());
				this.GroupContainer.BlipStore.Children.Add(shape.c_M0W);
				// Type ZC shapes keep the number in c_NJ7; other shapes write it into property
				// 0x0186 of c_H0W, if that property exists.
				if (shape.c_K0W.c_GXA == c_BAB.ZC)
				{
					shape.c_NJ7 = this.GroupContainer.BlipStore.Children.Count;
				}
				else
				{
					c_J8A xa = shape.c_H0W.c_SMG[0x0186] as c_J8A;
					if (xa != null) xa.c_GBC = (uint)this.GroupContainer.BlipStore.Children.Count;
				}
			}
		}

		/// <summary>
		/// Maps StoryType.A to the main part and StoryType.C to the header part; any other story
		/// throws.
		/// </summary>
		internal static DrawingPart GetDrawingType(StoryType documentPart)
		{
            switch(documentPart)
            {
                case StoryType.A:
                return DrawingPart.A;
                case StoryType.C:
                return DrawingPart.B;
                default:
                throw new Exception("Windows.Media for " + documentPart.ToString() +" document is not available");
			}
		}

		/// <summary>
		/// Registers the container itself and any direct shape container children, but recurses
		/// only into other containers, so children of a shape container are not visited.
		/// </summary>
		private void RegisterBlips(EscherContainer container)
		{
            if (container is ShapeContainerRecord) this.RegisterBlip(container as ShapeContainerRecord);
            for (int c = 0; c < container.Children.Count; c++)
			{
				EscherRecord e = container.Children[c] as EscherRecord;
                if (e is ShapeContainerRecord)
                    this.RegisterBlip(e as ShapeContainerRecord);
                else if (e is EscherContainer)
                    this.RegisterBlips(e as EscherContainer);
            }
        }

		private RawDataRecord CreateColorRecord()
		{
			RawDataRecord o = new RawDataRecord();
			o.Data = new byte[] {
									255, 255, 0, 0,
									0, 0, 255, 0,
									128, 128, 128, 0,
									247, 0, 0, 16};
			return o;
		}

		/// <summary>
		/// A cluster with the same drawing id is replaced in place; otherwise the entry is
		/// appended.
		/// </summary>
		private void AddFileIdCluster(int drawingId, int shapeIdCount)
		{
			c_F8A entry = new c_F8A(drawingId, shapeIdCount);
			if (this.GroupContainer.DrawingGroup.Clusters.Count == 0 || !this.ReplaceFileIdCluster(drawingId, entry))
				this.GroupContainer.DrawingGroup.Clusters.Add(entry);
		}

		/// <summary>
		/// Only the first cluster with a matching id is replaced, and the method returns at once.
		/// </summary>
		private bool ReplaceFileIdCluster(int id, c_F8A replacement)
		{
			int i = 0;
			foreach (c_F8A entry in this.GroupContainer.DrawingGroup.Clusters)
			{
				if (entry.c_YJ7 == id)
				{
					this.GroupContainer.DrawingGroup.Clusters[i] = replacement;
					return true;
				}
				i++;
			}
			return false;
		}

		// Count children kids
		private int CountShapes(EscherContainer container)
		{
			int n = 0;
			foreach (EscherRecord o in container.Children)
			{
                if (o is ShapeContainerRecord)
                    n++;
                else if (o is EscherContainer)
                    n += this.CountShapes(o as EscherContainer);
            }
			return n;
		}

		/// <summary>
		/// Property 0x0186 is checked before 0x0104, and uint.MaxValue means the property is
		/// absent. Stored values are 1-based, so 1 maps to index 0 and 0 maps to -1, which callers
		/// treat as no blip.
		/// </summary>
		private int GetBlipIndex(ShapeContainerRecord shape)
		{
			uint data;
			data = shape.c_R6W(0x0186);      // filled fill.pib
			if (data != uint.MaxValue)
				return (int)data - 1;
			data = shape.c_R6W(0x0104);      // line stuff
			if (data != uint.MaxValue)
				return (int)data - 1;

			return -1;
		}

		private void IndexShapes()
		{
			foreach (DrawingContainerRecord tmp in this.Drawings)
			{
				this.IndexShapes((EscherContainer)tmp);
			}
		}

		/// <summary>
		/// Shape containers are indexed but not descended into; other containers are searched
		/// recursively. Shape group containers are also indexed under their own id, and an id
		/// already present keeps its first entry.
		/// </summary>
		internal void IndexShapes(EscherContainer container)
		{
			if (container is ShapeContainerRecord)
			{
				this.IndexShape(container as ShapeContainerRecord);
			}
			else
			{
				ShapeGroupContainerRecord e;
				foreach (EscherRecord TempEscherRecord2 in container.Children)
				{
					if (TempEscherRecord2 is EscherContainer) this.IndexShapes(TempEscherRecord2 as EscherContainer);
					if (TempEscherRecord2 is ShapeGroupContainerRecord)
					{
						e = (ShapeGroupContainerRecord)TempEscherRecord2;
						if (false == this.ShapesById.ContainsKey(e.c_K0W.c_SZW))
							this.ShapesById.Add(e.c_K0W.c_SZW, e);
					}
				}
			}
		}

		private void IndexShape(ShapeContainerRecord shape)
		{
		    // An id already indexed is left as it is. A group shape is stored under the result of
		    // FindParent, which is null if the shape is not inside Drawings.
		    if (false == this.ShapesById.ContainsKey(shape.c_K0W.c_SZW))
		    {
		        // Shapes with IsGroup set are indexed under their enclosing container.
		        if (false == shape.c_K0W.IsGroup)
		            this.ShapesById.Add(shape.c_K0W.c_SZW, shape);
		        else
		            this.ShapesById.Add(shape.c_K0W.c_SZW, this.FindParent(shape));
		    }
		}

		/// <summary>
		/// Clears the id index, releases each drawing and then the group container; the Drawings
		/// list itself keeps its entries.
		/// </summary>
		internal void Release()
		{
			if (shapesById != null)
			{
				this.shapesById.Clear();
				this.shapesById = null;
			}
			DrawingContainerRecord drawing = null;
			for (int c = 0, tmp = this.Drawings.Count; c < tmp; c++)
			{
				drawing = this.Drawings[c] as DrawingContainerRecord;
				drawing.c_ZNB();
				drawing = (null);
			}

			if (this.GroupContainer != null) this.GroupContainer.c_ZNB();
		}
	}

	internal class EscherBlipHeader : BinaryRecord
	{
		public const int UidLength = 16;
		/// <summary>
		/// 36 bytes, matching Read and Write: two type bytes, a 16-byte uid, a 2-byte tag, three
		/// 4-byte values and four single bytes.
		/// </summary>
		public const int HeaderLength = 16 + 4 + 4 + 4 + 4 + 4;
		internal int BlipTypeWin32;
		internal int BlipTypeMac;
		internal byte[] Uid;
		internal int Tag;
		internal int Size;
		internal int RefCount;
		internal int Offset;
		internal int Usage;
		internal int NameLength;
		internal int Unused2;
		internal int Unused3;
		public void Read(Stream stream)
		{
			BlipTypeWin32 = stream.ReadByte();
			BlipTypeMac = stream.ReadByte();
			Uid = this.c_VHE(stream, UidLength);
			Tag = BinaryRecord.c_UKE(stream);
			Size = BinaryRecord.c_SKE(stream);
			RefCount = BinaryRecord.c_SKE(stream);
			Offset = BinaryRecord.c_SKE(stream);
			Usage = stream.ReadByte();
			NameLength = stream.ReadByte();
			Unused2 = stream.ReadByte();
			Unused3 = stream.ReadByte();
			// Named blips are not supported; this throws after all header fields have been read.
			if (NameLength > 0) throw new NotImplementedException("A BLIP with a name was found.");
		}

		public void Write(Stream stream)
		{
			stream.WriteByte((byte)BlipTypeWin32);
			stream.WriteByte((byte)BlipTypeMac);
			stream.Write(Uid, 0, UidLength);
			// Tag is written as a short and the byte fields are cast to byte, so larger values are
			// truncated on write.
			BinaryRecord.c_TKE(stream, (short)Tag);
			BinaryRecord.c_KRC(stream, Size);
			BinaryRecord.c_KRC(stream, RefCount);
			BinaryRecord.c_KRC(stream, Offset);
			stream.WriteByte((byte)Usage);
			stream.WriteByte((byte)NameLength);
			stream.WriteByte((byte)Unused2);
			stream.WriteByte((byte)Unused3);
		}

		public EscherBlipHeader Clone()
		{
			// The uid is copied into a new array so a clone does not share it with its source.
			EscherBlipHeader result = (EscherBlipHeader)MemberwiseClone();
			result.Uid = new byte[Uid.Length];
			Uid.CopyTo(result.Uid, 0);
			return result;
		}
	}

	internal class EscherFileIdCluster : BinaryRecord
	{
		internal int DrawingId;
		internal int ShapeIdCount;
        internal EscherFileIdCluster(Stream stream)
		{
			Read(stream);
		}

		internal EscherFileIdCluster(int id, int count)
		{
			DrawingId = id;
			ShapeIdCount = count;
		}

		/// <summary>
		/// Drawing id and shape id count are written and read in the same order.
		/// </summary>
		internal void Write(Stream stream)
		{
			BinaryRecord.c_KRC(stream, this.DrawingId);
			BinaryRecord.c_KRC(stream, this.ShapeIdCount);
		}

		internal void Read(Stream stream)
		{
			this.DrawingId = BinaryRecord.c_SKE(stream);
			this.ShapeIdCount = BinaryRecord.c_SKE(stream);
		}
	}

	/// <summary>
	/// Holds a property id and a blip flag; the flag is fixed at construction.
	/// </summary>
	internal abstract class EscherProperty : BinaryRecord
	{
		private int propertyId;
		private bool isBlip;
		internal int PropertyId { get { return this.propertyId; } set { this.propertyId = value; } }
		internal bool IsBlip { get { return this.isBlip; } }

		internal abstract void Write(Stream stream);
		internal abstract EscherProperty Clone();

		internal EscherProperty(int id, bool blip)
		{
			this.propertyId = id;
			this.isBlip = blip;
		}
	}

	internal class EscherSimpleProperty : EscherProperty
	{
		private uint value;
		internal uint Value { get { return this.value; } set { this.value = value; } }

		internal EscherSimpleProperty(int id, bool blip, uint propertyValue) : 
			base(id, blip)
		{
			this.value = propertyValue;
		}

		internal override void Write(Stream stream)
		{
			int prop_flags = this.PropertyId;
			// The blip flag sets bit 0x4000 on the id, so property 0x0186 marked as a blip is
			// written as 0x4186, followed by the 32-bit value.
			prop_flags |= (this.IsBlip == (bool)true) ? 0x4000 : 0x0000;
			BinaryRecord.c_TKE(stream, (short)prop_flags);
			BinaryRecord.WriteUInt32(stream, this.value);
		}

		/// <summary>
		/// Copies id, blip flag and value into a new instance.
		/// </summary>
		internal override EscherProperty Clone()
		{
			EscherSimpleProperty clone = new EscherSimpleProperty(this.PropertyId, this.IsBlip, this.Value);
			return clone;
		}
	}
}
