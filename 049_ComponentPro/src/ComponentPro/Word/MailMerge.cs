/*
 * Runs mail merges over a WordDocument's sections, bodies, headers, footers, tables and text
 * boxes. Execute with name and value arrays fills fields in place. The data-source overloads wrap
 * the data in a DataTableSource and either repeat the whole document per record through
 * ExecuteRows or, for a named group, let EntityCommand_Base locate its start and end fields and
 * call OnGroupFound, which repeats the region as body items or table rows. ExecuteNestedGroup also
 * descends into groups met inside a repeated region, swapping m_EntityCommand through
 * EntityCommandStack and filtering child tables with relation strings resolved from
 * MappedCommands. Document.c_W41 is set true while a merge runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace ComponentPro.Word
{
	/// <summary>
	/// Provides a high-level model for performing mail merges.
	/// </summary>
	public class MailMerge
	{
		// strongly-typed events
		#region Events
		/// <summary>
		/// Occurs when a MergeField is about to be replaced.
		/// </summary>
		public event MergeFieldEventHandler MergeField;

		/// <summary>
		/// Occurs when a MergeImageField is about to be replaced.
		/// </summary>
		public event MergeImageFieldEventHandler MergeImageField;		
		#endregion

		/// <summary>
		/// Gets or sets whether to clear unused mail merge fields in the document or leave them intact. Default value is <b>true</b>.
		/// </summary>
		public bool ClearFields { get; set; }

		/// <summary>
		/// Gets or sets whether to remove empty paragraph of which only merge field(s) is a member. Default value is <b>false</b>.
		/// </summary>
		public bool RemoveEmptyParagraphs { get; set; }

		/// <summary>
		/// Gets or sets whether to remove empty group. Default value is <b>false</b>.
		/// </summary>
		public bool RemoveEmptyGroup { get; set; }

		/// <summary>
		/// Gets WordDocument with which this MailMerge instance is associated .
		/// </summary>
		protected WordDocument Document
		{
			get
			{
				return m_Document;
			}
		}

		/// <summary>
		/// Gets the map from merge field names to data field names.
		/// </summary>
		public Dictionary<string, string> MappedFields
		{
			// Created on first use. GetMappedFieldName reads the backing field directly, so no
			// mapping applies until a caller has used this getter. A key is a merge field name and
			// its value is the data field name tried before the direct, case-insensitive name
			// match.
			get
			{
				if (m_TempCollection_MappedFields == null)
				{
					m_TempCollection_MappedFields = new Dictionary<string, string>();
				}
				return m_TempCollection_MappedFields;
			}
		}

		/// <summary>
		/// Maps a group name to the c_T0A now iterating that group. MapCommand fills it during each
		/// repeat and ResolveRelationVariables reads it to turn %Group.Field% into the current
		/// record's value. ExecuteNestedGroup clears it and sets it to null at the end, so the next
		/// run starts with no entries.
		/// </summary>
		private Dictionary<string, c_T0A> MappedCommands
		{
			get
			{
				if (m_TempCollection_MappedCommands == null)
				{
					m_TempCollection_MappedCommands = new Dictionary<string, c_T0A>();
				}
				return m_TempCollection_MappedCommands;
			}
		}

		/// <summary>
		/// Holds each table that CreateGroupCommand builds. After a group's nested merge is done,
		/// RemoveTables is called on it with that group's name.
		/// </summary>
		private MailMergeDataSet TempDataSet
		{
			get
			{
				if (m_TempCollection_MmDataSet == null)
				{
					m_TempCollection_MmDataSet = new MailMergeDataSet();
				}
				return m_TempCollection_MmDataSet;
			}
		}

		/// <summary>
		/// Matches a %...% token with no quote or percent inside. In "Orders.CustomerID =
		/// %Customers.ID%" the match is "%Customers.ID%", which ResolveRelationVariables splits
		/// into group "Customers" and field "ID".
		/// </summary>
		private Regex VariableRegex
		{
			get
			{
				if (m_RE_variable == null)
				{
					m_RE_variable = new Regex("%([^\"%]+)%");
				}
				return m_RE_variable;
			}
		}

		/// <summary>
		/// Saves the outer locator while a nested group is located with a fresh one. MergeBodyRange
		/// and MergeTableRows each push before and pop after the nested Locate, so m_EntityCommand
		/// is restored when they return normally.
		/// </summary>
		private Stack<MailMerge.EntityCommand_Base> EntityCommandStack
		{
			get
			{
				if (m_TempCollection_EntityCommands == null)
				{
					m_TempCollection_EntityCommands = new Stack<MailMerge.EntityCommand_Base>();
				}
				return m_TempCollection_EntityCommands;
			}
		}

		#region internals, privates members
		/// <summary>
		/// The document every merge reads and changes; it is set only by the constructor.
		/// </summary>
		WordDocument m_Document;
		/// <summary>
		/// The current group locator. Its handler is OnGroupFound, which reads the selection back
		/// from this same field, so during a nested merge it must point at the inner locator.
		/// </summary>
		MailMerge.EntityCommand_Base m_EntityCommand;

		/// <summary>
		/// Unmerged copies of the document's sections taken by CacheSections before ExecuteRows
		/// merges. AppendCachedSections clones them back for each further record.
		/// </summary>
		private SectionCollection m_TempCollection_Sections;

		// for Execute
		private string[] m_FieldNames = null;
		/// <summary>
		/// Paired with m_FieldNames by index: a field whose name matches m_FieldNames[i] gets
		/// m_FieldValues[i], so this array must be at least as long as any matched index.
		/// Execute(string[], string[]) sets both arrays.
		/// </summary>
		private string[] m_FieldValues = null;

		// for patten: [BeginGroup]...[EndGroup]
		private bool m_BlockStartMfFound;
		/// <summary>
		/// Together with m_BlockStartMfFound, tells CollectFieldNames whether the scan is now
		/// between the start and end field of the requested group. The start flag is raised at a
		/// group start and lowered at the matching end, and the end flag the other way round.
		/// </summary>
		private bool m_BlockEndMfFound;

		// for ExecuteNestedGroup
		private MailMergeDataSet m_TempCollection_MmDataSet;
		private Dictionary<string, c_T0A> m_TempCollection_MappedCommands;
		/// <summary>
		/// Backing field for VariableRegex; built once and then reused.
		/// </summary>
		private Regex m_RE_variable;
		private Stack<MailMerge.EntityCommand_Base> m_TempCollection_EntityCommands;
		/// <summary>
		/// The (group name, relation) pairs of the running nested merge. The first key names the
		/// outermost group. While this list is non-empty, RepeatBodyGroup and RepeatTableGroup
		/// record each group's current command through MapCommand.
		/// </summary>
		private List<DictionaryEntry> m_ExecuteNestedGroup_Commands;
		/// <summary>
		/// True only while ExecuteNestedGroup runs. It turns on nested group detection in
		/// MergeBodyRange and MergeTableRows, ValidateGroupFields for table groups, and the
		/// blanking of group field names in OnGroupFound and ClearField.
		/// </summary>
		private bool m_IsExecuteNestedGroup = false;
		private Dictionary<string, String> m_TempCollection_MappedFields;
		/// <summary>
		/// The data set that GetGroupTable searches by group name during a nested merge.
		/// </summary>
		private MailMergeDataSet m_ExecuteNestedGroup_MmDataSet;
		#endregion

		#region Constructor
		/// <summary>
		/// ClearFields starts true and the other options start false. The locator's handler calls
		/// OnGroupFound, so each located group end makes that group repeat once per record.
		/// </summary>
		internal MailMerge(WordDocument document)
		{
			this.ClearFields = true;
			this.m_Document = document;
			this.m_TempCollection_Sections = new ComponentPro.Word.SectionCollection();
			this.m_EntityCommand = new MailMerge.EntityCommand_Base(delegate(c_T0A commandArg) { this.OnGroupFound(commandArg); });
		}
		#endregion		

		#region Execute(string[] fieldNames, string[] fieldValues)
		/// <summary>
		/// Replaces a series of MERGEFIELD instructions in a document with strings.
		/// </summary>
		/// <param name="fieldNames">Array of field names.</param>
		/// <param name="fieldValues">Array of field values.</param>
		public void Execute(string[] fieldNames, string[] fieldValues)
		{
			// Document.c_W41 is true from here until the last section is merged, when it is set
			// back to false.
			this.Document.c_W41 = true;

			if (fieldNames == null) throw new ArgumentNullException("fieldNames");
			if (fieldValues == null) throw new ArgumentNullException("fieldValues");
			this.m_FieldNames = fieldNames;
			this.m_FieldValues = fieldValues;
			
			// With an empty fieldNames array no section is visited, so unmatched fields are not
			// cleared even when ClearFields is true.
			if (this.m_FieldNames.Length > 0)
			{
				Section nextSection = null;

				for (int i = 0, count = this.Document.Sections.Count; i < count; i++)
				{
					nextSection = this.Document.Sections[i];
					// A null command sends each text field to MergeTextField(MergeField), which
					// looks the name up in the arrays. For example, with fieldNames
					// {"Name","City"} and fieldValues {"Ann","Oslo"}, a field named "city" matches
					// index 1 without regard to case and gets "Oslo".
					this.MergeSection(nextSection, null);
				}
			}

			this.Document.c_W41 = false;
		}
		#endregion
	
		#region Execute(IEnumerable dataSource)
		/// <summary>
		/// Repeat a region of a document for each item in a data source, inserting data from the item into mail merge fields in each repetition of the region.
		/// </summary>
		/// <param name="dataSource"></param>
		public void Execute(IEnumerable dataSource)
		{
			if (dataSource == null) throw new ArgumentNullException("datasource");

			// The table gets an empty group name, so ExecuteGroup takes the ExecuteRows path and
			// the whole document is repeated once per item.
			MailMergeDataTable dt = new MailMergeDataTable(string.Empty, dataSource);
			this.ExecuteGroup(dt);
		}
		#endregion

		/// <summary>
		/// Fills the document's merge fields with the values of one data row (127's sample calls it).
		/// </summary>
		public void Execute(System.Data.DataRow row)
		{
			if (row == null) throw new ArgumentNullException("row");
			// The single row becomes the data source for ExecuteRows, which merges the document's
			// fields with it.
			ExecuteRows(new DataTableSource(row));
		}

		#region ExecuteGroup(MailMergeDataTable dataSource)
		/// <summary>
		/// Repeat a region of a document for each item in a group, inserting data from the item into mail merge fields in each repetition of the region.
		/// </summary>
		/// <param name="dataSource"></param>
		public void ExecuteGroup(MailMergeDataTable dataSource)
		{
			if (dataSource == null) throw new ArgumentNullException("datasource");

			// An empty GroupName repeats the whole document per record through ExecuteRows. Any
			// other name repeats only the region between the start field (TableStart or
			// BeginGroup) and end field (TableEnd or EndGroup) that carry that name.
			if (dataSource.GroupName == string.Empty)
				ExecuteRows(new DataTableSource(dataSource));
			else
				ExecuteGroupCommand(new DataTableSource(dataSource));
		}
		#endregion

		/// <summary>
		/// Nested group merge of a data set's tables (each table's rows as a group of the table's name), with the
		/// commands' relations (128's sample calls it).
		/// </summary>
		public void ExecuteNestedGroup(System.Data.DataSet dataSet, ArrayList commands)
		{
			if (dataSet == null) throw new ArgumentNullException("dataSet");
			MailMergeDataSet data = new MailMergeDataSet();
			// Each DataTable becomes a MailMergeDataTable named after the table, so command keys
			// and group field names must match table names.
			foreach (System.Data.DataTable table in dataSet.Tables)
				data.Add(new MailMergeDataTable(table.TableName, table.Rows));
			List<DictionaryEntry> list = new List<DictionaryEntry>();
			// Each element of commands must be a DictionaryEntry, or the foreach cast throws
			// InvalidCastException. A null commands list becomes an empty list, which the other
			// overload rejects with ArgumentException.
			if (commands != null)
				foreach (DictionaryEntry entry in commands)
					list.Add(entry);
			this.ExecuteNestedGroup(data, list);
		}

		#region ExecuteNestedGroup(MailMergeDataSet dataSource, List<DictionaryEntry> commands)
		/// <summary>
		/// Repeat a nested region of a document for each asociated table pair in a data source, inserting data from each table pair into mail merge fields in each repetition of the region.
		/// </summary>
		/// <param name="dataSource"></param>
		/// <param name="commands"> collection of DictionaryEntry (Key: Table Name, Value: relationship string(example:ParentTable.ID = ChildTable.ParentID)</param>
		public void ExecuteNestedGroup(MailMergeDataSet dataSource, List<DictionaryEntry> commands)
		{
			// Both checks run before any state is set, so a rejected call leaves the instance as
			// it was.
			if (dataSource == null || dataSource.DataSet.Count == 0) throw new ArgumentException("dataSet is empty");

			if (commands == null || commands.Count == 0) throw new ArgumentException("commands list is empty");

			this.ResetPageSetup();
			
			m_ExecuteNestedGroup_MmDataSet = dataSource;
			m_ExecuteNestedGroup_Commands = commands;
			
			// Only the first entry's key starts the merge; the other entries are reached when
			// their start fields are met inside a repeated region and GetRelation looks them up by
			// name.
			DictionaryEntry firstEntryKey = commands[0];

			Document.c_W41 = true;
			
			// Set before the core runs because OnGroupFound, MergeBodyRange, MergeTableRows and
			// ClearField all check it.
			m_IsExecuteNestedGroup = true;

			this.ExecuteNestedGroupCore((string)firstEntryKey.Key);

			// Dropped so a later call does not resolve relation variables against commands from
			// this run.
			if (m_TempCollection_MappedCommands != null)
			{
				m_TempCollection_MappedCommands.Clear();
				m_TempCollection_MappedCommands = null;
			}
		
			if (m_ExecuteNestedGroup_MmDataSet != null)
			{
				// This is the caller's MailMergeDataSet, so Clear leaves it empty after the call.
				m_ExecuteNestedGroup_MmDataSet.Clear();
				m_ExecuteNestedGroup_MmDataSet = null;
			}

			Document.c_W41 = false;

			m_IsExecuteNestedGroup = false;
		}
		#endregion

		
		/// <summary>
		/// With a null group name, the name of each merge field in the body and all six header and
		/// footer parts is collected, group start and end fields included, in document order and
		/// with duplicates kept.
		/// </summary>
		public string[] GetMergeFieldNames()
		{
			List<string> mergeNames = new List<string>();
			this.CollectMergeFieldNames(mergeNames, null);
			return mergeNames.ToArray();
		}

		/// <summary>
		/// Only fields lying between a start and end field named groupName are collected; the
		/// group's own start and end fields are not added.
		/// </summary>
		public string[] GetMergeFieldNames(string groupName)
		{
			List<string> mergeNames = new List<string>();
			this.CollectMergeFieldNames(mergeNames, groupName);
			return mergeNames.ToArray();
		}

		/// <summary>
		/// Walks the whole node tree depth first with an explicit stack and returns the FieldName
		/// of each group start field (TableStart or BeginGroup) in document order, repeating a name
		/// each time it occurs.
		/// </summary>
		public string[] GetMergeGroupNames()
		{
			List<string> list = new List<string>();
			Stack<EntityEntry> stack = new Stack<EntityEntry>();

			stack.Push(
				new EntityEntry(this.m_Document));

			do
			{
				EntityEntry current = stack.Peek();

				ICompositeNode composite;
				// A composite node with children pushes an entry for its first child and restarts
				// the loop, so children are visited before the node's later siblings.
				if (current.Current != null && current.Current.IsComposite)
				{
					composite = current.Current as ICompositeNode;
					if (composite.ChildNodes.Count > 0)
					{
						stack.Push(new EntityEntry(composite.ChildNodes[0]));
						continue;
					}
				}

				if (current.Current != null && current.Current.NodeType == NodeType.MergeField)
				{
					MergeField mf = current.Current as MergeField;
					if (IsGroupStart(mf))
					{
						list.Add(mf.FieldName);
					}
				}

				// When Fetch returns false the entry is popped and the parent's entry is tried,
				// until one returns true or the stack is empty, which ends the walk.
				while (!current.Fetch())
				{
					stack.Pop();
					if (stack.Count == 0) break;

					current = stack.Peek();
				}
			}
			while (stack.Count > 0);

			return list.ToArray();
		}

		#region CollectMergeFieldNames(List<string> mergeNames, string groupName)
		/// <summary>
		/// For each section, the body items come first and then the six header and footer bodies,
		/// reached by the fixed indexes 0 to 5.
		/// </summary>
		private void CollectMergeFieldNames(List<string> mergeNames, string groupName)
		{
			Section ws = null;
			BodyItem wbi = null;
			for (int sectionIndex = 0, count = this.Document.Sections.Count; sectionIndex < count; sectionIndex++)
			{
				ws = this.Document.Sections[sectionIndex];
				for (int itemIndex = 0, count2 = ws.Body.c_FTD.Count; itemIndex < count2; itemIndex++)
				{
					wbi = ws.Body.c_FTD[itemIndex];
					this.CollectFieldNames(mergeNames, wbi, groupName);
				}
				for (int partIndex = 0; partIndex < 6; partIndex++)
				{
					for (int itemIndex = 0, count3 = ws.HeadersFooters[partIndex].c_FTD.Count; itemIndex < count3; itemIndex++)
					{
						wbi = ws.HeadersFooters[partIndex].c_FTD[itemIndex];
						this.CollectFieldNames(mergeNames, wbi, groupName);
					}
				}
			}
		}
		#endregion

		#region OnGroupFound(c_T0A commandArg)
		/// <summary>
		/// Called by EntityCommand_Base.CheckItem once a group's end field is found. The start and
		/// end fields are cleared before the template is copied, so the copies carry empty markers.
		/// During a nested merge their names are blanked too, so a later Locate or
		/// FindNestedGroupName does not match this group again. A body selection takes precedence
		/// over a table selection.
		/// </summary>
		private void OnGroupFound(c_T0A commandArg)
		{
			MailMerge.EntityCommand_Base templateData = this.m_EntityCommand;
			
			this.ClearField(templateData.StartField);
			this.ClearField(templateData.EndField);

			// Initialize merge field name to Empty if it called through ExecuteNestedGroup method.
			if (m_IsExecuteNestedGroup)
			{
				this.m_EntityCommand.StartField.FieldName = string.Empty;
				this.m_EntityCommand.EndField.FieldName = string.Empty;
			}

			// CanMergeGroup returns false when the command has no records and clearing applies; it
			// has then already cleared the region, and nothing is repeated.
			if (!this.CanMergeGroup(commandArg))
			{
				return;
			}

			if (templateData.BodySelection != null)
			{
				this.RepeatBodyGroup(commandArg);
				return;
			}

			if (templateData.TableSelection != null)
			{
				this.RepeatTableGroup(commandArg);
			}
		}
		#endregion

		#region RepeatBodyGroup(c_T0A commandArg)
		/// <summary>
		/// The template is copied into bodyData before any merging, so each pasted repeat starts
		/// from unmerged fields. Each pass merges the current selection with the current record,
		/// then pastes a fresh copy after the end field and widens the selection to cover only that
		/// copy, which the next pass merges with the next record.
		/// </summary>
		private void RepeatBodyGroup(c_T0A commandArg)
		{
			MailMerge.EntityCommand_Base templateData;
			templateData = this.m_EntityCommand;
			TextBodyPart bodyData = new TextBodyPart();
			TextBodySelection bodySelecton = templateData.BodySelection;
			bodyData.Copy(bodySelecton);
			commandArg.c_YXB();
			while (commandArg.c_RM4())
			{
				// The current command is recorded under the group name so relation variables of
				// groups nested inside this one can read this record's values.
				if ((m_ExecuteNestedGroup_Commands != null && m_ExecuteNestedGroup_Commands.Count > 0) ||
					(m_ExecuteNestedGroup_MmDataSet != null && m_ExecuteNestedGroup_MmDataSet.DataSet.Count > 0))
					this.MapCommand(templateData.GroupName, commandArg);
				// The count is taken before merging because nested groups merged inside the range
				// can add body items.
				int itemCount = bodySelecton.Body.c_FTD.Count;

				// Repeat body data
				this.MergeBodyRange(bodySelecton.Body, bodySelecton.ItemStartIndex, bodySelecton.ItemEndIndex, bodySelecton.ParagraphItemStartIndex, bodySelecton.ParagraphItemEndIndex, commandArg);
				
				// Modify end index depending on body items number difference (before and after repeating).
				bodySelecton.ItemEndIndex += (bodySelecton.Body.c_FTD.Count - itemCount);
				
				// Stop repeating when EntityEnum is not valid.
				if (commandArg.c_QM4)
				{
					// During a nested merge the group's entry is removed from MappedCommands, so
					// variables naming this group no longer resolve and ResolveRelationVariables
					// leaves their conditions out.
					if (m_IsExecuteNestedGroup)
					{
						this.MappedCommands.Remove(templateData.GroupName);
						return;
					}
					else
						break;
				}

				// Paste repeated body data right after the group's end field (ParagraphItemEndIndex is
				// inclusive; PasteAt takes the position to insert at).
				bodyData.PasteAt(bodySelecton.Body, bodySelecton.ItemEndIndex, bodySelecton.ParagraphItemEndIndex + 1);
				
				// Apend next repeat to items that already pasted.
				int paragraphItemIndex = 0;
				// For a template of a single paragraph, the last item index of the pasted
				// paragraph is passed to MoveEndPastPasted; otherwise 0 is passed.
				if (bodyData.BodyItems.Count == 1 && bodyData.BodyItems[0] is Paragraph)
				{
					paragraphItemIndex = (bodyData.BodyItems[0] as Paragraph).Items.Count - 1;
				}
				bodySelecton.MoveEndPastPasted(bodyData.BodyItems.Count - 1, paragraphItemIndex);
			}
		}
		#endregion

		#region RepeatTableGroup(c_T0A commandArg)
		/// <summary>
		/// The template rows are cloned into cachedRows before any merge, so each record gets
		/// unmerged copies. Each pass merges rowCount rows from currentRowIndex, moves past them
		/// plus any rows nested groups added, and inserts fresh clones there. Example: a group on
		/// rows 3 to 4 gives rowCount 2; the first record merges rows 3 and 4 and clones go in at
		/// rows 5 and 6; if a nested group had added four rows, MergeTableRows returns 6 and the
		/// clones go in at rows 9 and 10.
		/// </summary>
		private void RepeatTableGroup(c_T0A commandArg)
		{
			MailMerge.EntityCommand_Base templateData = this.m_EntityCommand;
			Table table = templateData.TableSelection.SourceTable;
			int startRowIndex = templateData.TableSelection.StartRowIndex;
			int endRowIndex = templateData.TableSelection.EndRowIndex;
			int currentRowIndex = startRowIndex;
			int mergedRowCount = 0;
			if (m_IsExecuteNestedGroup)
			{
				// Unmatched group start or end fields inside the rows throw here, before any row
				// is cloned or merged.
				this.ValidateGroupFields(startRowIndex, endRowIndex, table);
			}

			int rowCount = endRowIndex - startRowIndex + 1;
			TableRow[] cachedRows = new TableRow[rowCount];
			int cacheIndex = 0;
			for (int rowIndex = startRowIndex; rowIndex <= endRowIndex; rowIndex++)
			{
				cachedRows[cacheIndex] = table.Rows[rowIndex].Clone();
				cacheIndex++;
			}
			commandArg.c_YXB();
			while (commandArg.c_RM4())
			{
				if ((m_ExecuteNestedGroup_MmDataSet != null && m_ExecuteNestedGroup_MmDataSet.DataSet.Count > 0) ||
										(m_ExecuteNestedGroup_Commands != null && m_ExecuteNestedGroup_Commands.Count > 0))
					this.MapCommand(templateData.GroupName, commandArg);
				mergedRowCount = this.MergeTableRows(table, currentRowIndex, rowCount, commandArg);
				// When c_QM4 is true after a record is merged, the loop ends before inserting
				// clones, so no unmerged copy is left behind.
				if (commandArg.c_QM4)
				{
					break;
				}

				currentRowIndex += mergedRowCount;
				for (int i = 0; i < rowCount; i++)
				{
					table.Rows.Insert(currentRowIndex + i, cachedRows[i].Clone());
				}
			}
			// StartRowIndex now points at the last merged block; ScanTableRows resumes from this
			// row, so it does not rescan the repeated rows.
			templateData.TableSelection.StartRowIndex = currentRowIndex;
		}
		#endregion
		
		#region ExecuteGroupCommand(c_T0A commandArg)
		/// <summary>
		/// Runs the group command over each section. Document.c_W41 is true while the sections are
		/// scanned.
		/// </summary>
		private void ExecuteGroupCommand(c_T0A commandArg)
		{
			Document.c_W41 = true;
				this.ResetPageSetup();

				Section section = null;                
				for (int i = 0, sectionCount = this.Document.Sections.Count; i < sectionCount; i++)
				{
					section = this.Document.Sections[i];
					this.ExecuteGroupCommand(section, commandArg);
				}
			Document.c_W41 = false;
		}
		#endregion

		#region ExecuteGroupCommand(Section section, c_T0A commandArg)
		/// <summary>
		/// The body is scanned first, then each non-empty header or footer. Each Locate resets the
		/// locator, so a start and end field are paired only within one of these parts.
		/// </summary>
		private void ExecuteGroupCommand(Section section, c_T0A commandArg)
		{
			this.m_EntityCommand.Locate(section.Body, commandArg);

			for (int i = 0; i < 6; i++)
			{
				Body part = section.HeadersFooters[i];
				if (part.c_FTD.Count > 0)
					this.m_EntityCommand.Locate(part, commandArg);
			}
		}
		#endregion

		#region MergeBodyRange(Body body, int itemStartIndex, int itemEndIndex, int paragraphItemStartIndex, int paragraphItemEndIndex, c_T0A commandArg)
		/// <summary>
		/// Merges body items from itemStartIndex to itemEndIndex with the current record; an
		/// itemEndIndex below zero means the last item. The paragraph item bounds apply only to the
		/// first and last paragraph of the range, and -1 as the end bound means the paragraph's
		/// last item.
		/// </summary>
		private void MergeBodyRange(Body body, int itemStartIndex, int itemEndIndex, int paragraphItemStartIndex, int paragraphItemEndIndex, c_T0A commandArg)
		{
			if (itemEndIndex < 0)
			{
				itemEndIndex = body.c_FTD.Count - 1;
			}

			for (int i = itemStartIndex, end = itemEndIndex; i <= end; i++)
			{
				BodyItem eachBodyItem = body.c_FTD[i];
				switch (eachBodyItem.NodeType)
				{
					case NodeType.Paragraph:
						Paragraph templatePara = eachBodyItem as Paragraph;

						// A start offset inside a paragraph applies only to the first item of the
						// range. Later paragraphs are scanned whole.
						int firstItemIndex = (i == itemStartIndex) ? paragraphItemStartIndex
							: 0;
						// Worked example: for a range over items 2 to 4 with paragraph item bounds
						// 1 and 3, item 2 is scanned from its item 1, item 3 whole, and item 4 up
						// to its item 3.
						int lastItemIndex = (i == end) && (paragraphItemEndIndex > -1) ? paragraphItemEndIndex
							: templatePara.Items.Count - 1;

						// Iterate paragraph's items
						for (int k = firstItemIndex; k <= lastItemIndex; k++)
						{
							WordField storeField = templatePara.Items[k] as WordField;
							if (storeField != null)
							{
								if (storeField is MergeField)
								{
									MergeField mergeField = storeField as MergeField;
									if (!IsGroupStart(mergeField) && !IsGroupEnd(mergeField))
									{
										// A field whose prefix starts with "Image" goes through
										// the image path, which can replace the field with a
										// picture in templatePara.
										if (mergeField.Prefix.StartsWith("Image"))
											this.MergeImageFieldValue(mergeField, templatePara, commandArg);
										else this.MergeTextField(mergeField, commandArg);
									}
									else if (m_IsExecuteNestedGroup)
									{
										// Only a start field for a group not yet in MappedCommands
										// opens a nested merge; a group already being repeated is
										// not entered again.
										if (IsGroupStart(mergeField) && !this.MappedCommands.ContainsKey(mergeField.FieldName))
										{
											// TableStart fields are skipped here; a group start
											// inside table rows is taken up by MergeTableRows
											// through FindNestedGroupName.
											if (mergeField.Prefix == "TableStart") continue;

											string groupName = mergeField.FieldName;

											if (groupName == string.Empty) continue;

											// Null when the data set has no table of that name, in
											// which case the field is left for later handling.
											c_T0A subCommand = this.CreateGroupCommand(groupName);

											if (subCommand == null)
											{
												continue;
											}
											
											int bodyItemCount = body.c_FTD.Count;

											// The outer locator is saved because the inner one
											// replaces m_EntityCommand, and OnGroupFound reads its
											// selection from that field.
											this.EntityCommandStack.Push(m_EntityCommand);

											this.m_EntityCommand = new MailMerge.EntityCommand_Base(new MailMerge.EntityCommand_Base.GroupFoundHandler(this.OnGroupFound));

											// Locate scans the whole body from its first item, so
											// the nested group is found wherever its fields sit in
											// this body.
											this.m_EntityCommand.Locate(body, subCommand);

											// ItemCount stays -1 unless OnEndField ran, so -1
											// means no end field of that name was found.
											int groupItemCount = this.m_EntityCommand.ItemCount;

											// if sub-command failed to run because table missed. Throws exception.
											if (groupItemCount == -1) throw new Exception("Group \"" + groupName + "\" is missing in the source document.");

											if (groupItemCount > 0)
											{
												int addedItemCount = body.c_FTD.Count - bodyItemCount;
												// Worked example: the body grew from 10 to 16 items
												// (addedItemCount 6) and the group spans 3 items, so
												// i moves ahead by 8 and the loop's increment lands
												// on the first item after the repeated group; end
												// grows by 6.
												i += addedItemCount + groupItemCount - 1;
												end += addedItemCount;

												itemEndIndex = end;
											}
											else
											{
												// Remove merge field where sub-command failed to run.
												this.ClearField(mergeField);
											}

											// RemoveTables on TempDataSet is called with the group name
											// once its nested merge is done.
											this.TempDataSet.RemoveTables(groupName);

											this.m_EntityCommand = this.EntityCommandStack.Pop();

											// The nested merge changed this paragraph's items, so
											// the scan of its items stops here.
											break;
										}
									}
								}
								else if (storeField is IfField)
								{
									this.MergeIfField(templatePara.Items[k] as IfField, commandArg);
								}
							}
						}
						// Iterate paragraph's items end.

						if (this.RemoveEmptyParagraphs)
						{
							this.RemoveEmptyParagraph(templatePara);
						}

						break;

					case NodeType.Table:
						Table table = eachBodyItem as Table;

						// rowIndex advances by the rows merged plus any rows nested groups added,
						// so inserted rows are not merged again with this record.
						for (int rowIndex = 0; rowIndex < table.Rows.Count; )
						{
							rowIndex += this.MergeTableRows(table, rowIndex, 1, commandArg);
						}
						break;
				}
			}
		}
		#endregion

		#region MergeTableRows(Table table, int fromRowIndex, int rowCount, c_T0A commandArg)
		/// <summary>
		/// Merges each cell of rows fromRowIndex to fromRowIndex + rowCount - 1 with the record.
		/// During a nested merge it then runs each group whose start field lies in those rows. It
		/// returns rowCount plus the rows the table gained; for example, one row whose nested group
		/// added three rows returns 4.
		/// </summary>
		private int MergeTableRows(Table table, int fromRowIndex, int rowCount, c_T0A commandArg)
		{
			int rowSourceCount = table.Rows.Count;
			int lastRowIndex = (fromRowIndex + rowCount) - 1;
			TableRow row0 = null;
			TableCell cell = null;
			
			for (int i = fromRowIndex; i <= lastRowIndex; i++)
			{
				row0 = table.Rows[i];
				for (int j = 0, cellCount = row0.Cells.Count; j < cellCount; j++)
				{
					cell = row0.Cells[j];
					// End index -1 and paragraph item end -1 make MergeBodyRange cover the whole
					// cell.
					this.MergeBodyRange(cell, 0, -1, 0, -1, commandArg);
				}
			}

			int addedRowCount = 0;
			if (m_IsExecuteNestedGroup)
			{
				// FindNestedGroupName returns the first named group start field in the rows, or
				// null when there is none.
				string groupName = this.FindNestedGroupName(fromRowIndex, lastRowIndex, table);
				int rowCount2 = table.Rows.Count;
				while (groupName != null)
				{
					// Both bounds shift by the rows added since the previous check.
					addedRowCount = table.Rows.Count - rowCount2;
					lastRowIndex += addedRowCount;
					fromRowIndex += addedRowCount;
					rowCount2 = table.Rows.Count;
					c_T0A subCommand = CreateGroupCommand(groupName);
					if (subCommand != null)
					{
						this.EntityCommandStack.Push(m_EntityCommand);

						this.m_EntityCommand = new MailMerge.EntityCommand_Base(new MailMerge.EntityCommand_Base.GroupFoundHandler(this.OnGroupFound));

						this.m_EntityCommand.Locate(table, fromRowIndex, lastRowIndex, subCommand);

						// The group's table is removed from TempDataSet once its nested merge is
						// done.
						this.TempDataSet.RemoveTables(groupName);

						this.m_EntityCommand = this.EntityCommandStack.Pop();
					}

					string oldGroupName = groupName;
					groupName = this.FindNestedGroupName(fromRowIndex, lastRowIndex, table);
					// The loop stops when the same name comes back, which happens when the last
					// pass left that start field named.
					if (oldGroupName == groupName)
					{
						break;
					}
				}
			}

			// The difference is taken against the row count at entry, so it includes rows added by
			// every nested group run here.
			addedRowCount = (table.Rows.Count - rowSourceCount);
			return (rowCount + addedRowCount);
		}
		#endregion
		
		#region ResetPageSetup()
		/// <summary>
		/// Sets c_W8Y and c_X8Y on Document.c_P5W to null when c_P5W is present; each data-source
		/// merge calls it first.
		/// </summary>
		private void ResetPageSetup()
		{
			if (this.Document.c_P5W != null)
			{
				this.Document.c_P5W.c_W8Y = null;
				this.Document.c_P5W.c_X8Y = null;
			}
		}
		#endregion
		
		#region ExecuteNestedGroupCore(string groupName)
		/// <summary>
		/// Builds the outermost group's command and runs it over each section. The merge does
		/// nothing when the data set has no table of that name.
		/// </summary>
		private void ExecuteNestedGroupCore(string groupName)
		{
			c_T0A command = this.CreateGroupCommand(groupName);
			if (command == null)
			{
				return;
			}

			Section section = null;
			for (int i = 0, sectionCount = this.Document.Sections.Count; i < sectionCount; i++)
			{
				section = this.Document.Sections[i];
				this.ExecuteGroupCommand(section, command);
			}

			this.TempDataSet.RemoveTables(groupName);
		}
		#endregion

		#region CreateGroupCommand(string groupName)
		/// <summary>
		/// Looks up and filters the group's table, registers it in TempDataSet so RemoveTables can
		/// drop it later, wraps it in a DataTableSource, and calls c_YXB on it before returning.
		/// Returns null when no table is found.
		/// </summary>
		private c_T0A CreateGroupCommand(string groupName)
		{
			MailMergeDataTable dataSource = GetGroupTable(groupName);
			
			if (dataSource == null)
			{
				return null;
			}
			
			this.TempDataSet.Add(dataSource);
			
			c_T0A childCommand = new DataTableSource(dataSource);
			
			childCommand.c_YXB();

			return childCommand;
		}
		#endregion

		#region MapCommand(string groupName, c_T0A eCommand)
		/// <summary>
		/// Replaces any earlier command for the group, so the map always holds the command of the
		/// group's latest repeat.
		/// </summary>
		private void MapCommand(string groupName, c_T0A eCommand)
		{
			if (!this.MappedCommands.ContainsKey(groupName))
				this.MappedCommands.Add(groupName, eCommand);
			else
				this.MappedCommands[groupName] = eCommand;
		}
		#endregion
		
		#region GetGroupTable(string groupName)
		/// <summary>
		/// Returns null when the data set has no table named groupName.
		/// </summary>
		private MailMergeDataTable GetGroupTable(string groupName)
		{
			MailMergeDataTable dataSource = m_ExecuteNestedGroup_MmDataSet.FindTable(groupName);

			if (dataSource == null)
			{
				return null;
			}

			// An empty relation returns the table unfiltered; any other result goes to
			// FilterByRelation.
			string relation = this.GetRelation(groupName);
			// An empty relation returns the unfiltered table. A non-empty one filters it through
			// FilterByRelation.
			if (relation == string.Empty)
			{
				return dataSource;
			}

			return dataSource.FilterByRelation(relation);
		}
		#endregion

		#region GetRelation(string groupName)
		/// <summary>
		/// Finds the first command whose key equals groupName with an exact, case-sensitive
		/// comparison. A relation with no '%' is returned as written; otherwise its variables are
		/// resolved. Returns null when no key matches.
		/// </summary>
		private string GetRelation(string groupName)
		{
			DictionaryEntry pair = new DictionaryEntry(string.Empty, string.Empty);

			bool found = false;
			for (int i = 0, count = m_ExecuteNestedGroup_Commands.Count; i < count; i++)
			{
				pair = m_ExecuteNestedGroup_Commands[i];
				if (groupName == (string)pair.Key)
				{
					found = true;
					break;
				}
			}

			if (found)
			{
				string relationShip = (string)pair.Value;

				if (relationShip.IndexOf("%") == -1)
					return relationShip;

				return this.ResolveRelationVariables(relationShip);
			}

			return null;
		}
		#endregion

		#region ResolveRelationVariables(string relation)
		/// <summary>
		/// Replaces each %Group.Field% token with the value of Field in the current record of Group
		/// taken from MappedCommands. Example: "Orders.CustomerID = %Customers.ID%" with the
		/// current Customers record having ID 7 becomes "Orders.CustomerID = 7". Returns null when
		/// the relation has no token the pattern matches.
		/// </summary>
		private string ResolveRelationVariables(string relation)
		{
			MatchCollection mc = this.VariableRegex.Matches(relation);

			if (mc.Count == 0) return null;

			// The token text, with its percent signs removed, is split on '.' into a group name
			// and a field name.
			char[] c = { '.' };

			string variable = null;
			string var = null;
			string[] varParts = null;

			for (int i = 0, count = mc.Count; i < count; i++)
			{
				var = mc[i].Value.Replace("%", string.Empty);

				varParts = var.Split(c);

				// Exactly one dot is required, so "%Orders.Customer.ID%" throws ArgumentException.
				if (varParts.Length != 2)
					throw new ArgumentException("String value between '%' symbols (variable command) is not valid.");

				c_T0A commandArg = null;
				if (this.MappedCommands.ContainsKey(varParts[0]))
				{
					commandArg = this.MappedCommands[varParts[0]];
				}

				// A group with no current record here (one nested inside this group) leaves its conditions out;
				// the others hold.
				if (commandArg == null)
				{
					List<string> kept = new List<string>();
					foreach (string condition in Regex.Split(relation, "\\s+AND\\s+", RegexOptions.IgnoreCase))
						if (condition.IndexOf(mc[i].Value) < 0)
							kept.Add(condition);
					relation = string.Join(" AND ", kept.ToArray());
					continue;
				}

				// The field value is turned into text with ToString and put in place of each
				// occurrence of the token.
				variable = commandArg.c_SM4(varParts[1]).ToString();

				relation = relation.Replace("%" + var + "%", variable);
			}

			return relation;
		}
		#endregion

		#region ValidateGroupFields(int startRowIndex, int endRowIndex, Table table)
		/// <summary>
		/// Collects the start and end fields in the row range whose c_EWW is false and checks that
		/// each start name has an end of the same name and the other way round. The first mismatch
		/// throws an Exception naming the field. A second start or end field of the same name makes
		/// Dictionary.Add throw ArgumentException.
		/// </summary>
		private void ValidateGroupFields(int startRowIndex, int endRowIndex, Table table)
		{
			Dictionary<string, MergeField> startMergeFieldCollection = new Dictionary<string, MergeField>();

			Dictionary<string, MergeField> endMergeFieldCollection = new Dictionary<string, MergeField>();

			#region Collects merge fields
			TableRow row0 = null;
			MergeField mergeField = null;

			for (int i = startRowIndex; i <= endRowIndex; i++)
			{
				row0 = table.Rows[i];
				foreach (TableCell cell in row0.Cells)
				{
					foreach (Paragraph paragraph in cell.Paragraphs)
					{
						foreach (ParagraphItem paraItem in paragraph.Items)
						{
							if (paraItem is MergeField)
							{
								mergeField = paraItem as MergeField;
								if (IsGroupStart(mergeField) && !mergeField.c_EWW)
								{
									startMergeFieldCollection.Add(mergeField.FieldName, mergeField);
								}
								else if (IsGroupEnd(mergeField) && !mergeField.c_EWW)
								{
									endMergeFieldCollection.Add(mergeField.FieldName, mergeField);
								}
							}
						}
					}
				}
			}
			#endregion
			#region Validates merge fields
			// Only the first unmatched key is reported, because the throw leaves the loop on its
			// first pass.
			if (startMergeFieldCollection.Count == 0)
			{
				if (endMergeFieldCollection.Count > 0)
				{
					foreach (string key in endMergeFieldCollection.Keys)
					{
						throw new Exception("GroupEnd field \"" + key + "\" doesn't have GroupStart field equivalent.");
					}
				}
			}
			else if (endMergeFieldCollection.Count == 0 && startMergeFieldCollection.Count > 0)
			{
				foreach (string key in startMergeFieldCollection.Keys)
				{
					throw new Exception("GroupStart field \"" + key + "\" doesn't have GroupEnd field equivalent.");
				}
			}

			// Each matched name is removed from the end set, so any names left afterwards are end
			// fields without a start.
			foreach (string key in startMergeFieldCollection.Keys)
			{
				if (!endMergeFieldCollection.ContainsKey(key))
				{
					throw new Exception("GroupStart field \"" + key + "\" doesn't have GroupEnd field equivalent.");
				}

				endMergeFieldCollection.Remove(key);
			}

			if (endMergeFieldCollection.Count > 0)
			{
				foreach (string key in endMergeFieldCollection.Keys)
				{
					throw new Exception("GroupEnd field \"" + key + "\" doesn't have GroupStart field equivalent.");
				}
			}
			#endregion

			startMergeFieldCollection.Clear();
			endMergeFieldCollection.Clear();
		}
		#endregion

		#region FindNestedGroupName(int fromRowIndex, int lastRowIndex, Table table)
		/// <summary>
		/// Returns the first group start field with a non-empty name, searching rows, then cells,
		/// paragraphs and items in order. Start fields blanked by OnGroupFound or ClearField are
		/// passed over, so handled groups are not found again.
		/// </summary>
		private string FindNestedGroupName(int fromRowIndex, int lastRowIndex, Table table)
		{
			TableRow row0 = null;
			int i;

			// find field name to merge as child
			for (i = fromRowIndex; i <= lastRowIndex; i++)
			{
				row0 = table.Rows[i];

				foreach (TableCell cell in row0.Cells)
				{
					foreach (Paragraph paragraph in cell.Paragraphs)
					{
						foreach (ParagraphItem paraItem in paragraph.Items)
						{
							if (paraItem is MergeField)
							{
								MergeField mergeField = paraItem as MergeField;
								if (IsGroupStart(mergeField) && mergeField.FieldName != string.Empty)
								{
									string name = (paraItem as MergeField).FieldName;
									string groupName = (name == string.Empty) ? null : name;
									return groupName;
								}
							}
						}
					}
				}
			}

			return null;
		}
		#endregion

		#region RaiseMergeField(MergeField mf, object obj, c_T0A eCommand)
		/// <summary>
		/// Builds the event arguments from the command's c_PM4 and c_OM4 and the raw value, raises
		/// MergeField when a handler is attached, and returns the arguments so the caller can read
		/// the Text they end up with.
		/// </summary>
		internal MergeFieldEventArgs RaiseMergeField(MergeField mf, object obj, c_T0A eCommand)
		{
			MergeFieldEventArgs eventArgs = new MergeFieldEventArgs(Document, eCommand.c_PM4, eCommand.c_OM4, mf, obj);

			if (MergeField != null)
			{
				MergeField(this, eventArgs);
			}

			return eventArgs;
		}
		#endregion

		#region RaiseMergeImageField(MergeField mf, object obj, c_T0A eCommand)
		/// <summary>
		/// Without a command, the arguments carry a null group and int.MaxValue in place of the
		/// command's c_PM4 and c_OM4.
		/// </summary>
		internal MergeImageFieldEventArgs RaiseMergeImageField(MergeField mf, object obj, c_T0A eCommand)
		{
			MergeImageFieldEventArgs eventArgs = null;

			if (eCommand != null)
				eventArgs = new MergeImageFieldEventArgs(Document, eCommand.c_PM4, eCommand.c_OM4, mf, obj);
			else
				eventArgs = new MergeImageFieldEventArgs(Document, null, int.MaxValue, mf, obj);

			if (MergeImageField != null)
			{
				MergeImageField(this, eventArgs);
			}

			return eventArgs;
		}
		#endregion

		#region ExecuteRows(c_T0A commandArg)
		/// <summary>
		/// Repeats the whole document once per record. Worked example: three records and two
		/// sections; the sections are cached, the first record merges sections 0 and 1, a copy is
		/// appended (four sections), j becomes 2, the second record merges sections 2 and 3, and so
		/// on. If c_QM4 is true after the third record, no copy is appended, leaving six sections.
		/// </summary>
		private void ExecuteRows(c_T0A commandArg)
		{
			Document.c_W41 = true;
				this.ResetPageSetup();

				if (commandArg == null)
				{
					throw new ArgumentNullException("rowsEnum");
				}

				// Regulates enumerator position
				int count = commandArg.c_ZM2;
				int j = 0;
				// The cache is taken only for more than one record, before any merging, so the
				// appended copies hold unmerged fields.
				if (count > 1)
				{
					this.CacheSections(this.Document);
				}
				SectionCollection col = Document.Sections;
				commandArg.c_YXB();

				// With no records and ClearFields on, the sections are merged with a null command,
				// so their fields go through the array path, which empties them when no field
				// values were given.
				if (commandArg.c_ZM2 == 0 && this.ClearFields)
				{
					for (int i = 0, sectionCount = col.Count; i < sectionCount; i++)
					{
						this.MergeSection(col[i], null);
					}
				}
				else
				{
					while (commandArg.c_RM4())
					{
						// Starting at j merges only the sections appended for the current record;
						// earlier ones already hold their own record's values.
						for (int i = j, sectionCount = col.Count; i < sectionCount; i++)
						{
							this.MergeSection(col[i], commandArg);
						}

						j = col.Count;
						if (!commandArg.c_QM4)
						{
							this.AppendCachedSections(Document);
						}
					}
				}

			Document.c_W41 = false;
		}
		#endregion

		#region MergeSection(Section section, c_T0A commandArg)
		/// <summary>
		/// Merges the body items, then each non-empty one of the six header and footer parts, with
		/// the same command.
		/// </summary>
		private void MergeSection(Section section, c_T0A commandArg)
		{
			this.MergeBodyItems(section.Body.c_FTD, commandArg);

			for (int i = 0; i < 6; i++)
			{
				BodyItemCollection items = (BodyItemCollection)section.HeadersFooters[i].ChildNodes;
				if (items.Count > 0)
					this.MergeBodyItems(items, commandArg);
			}
		}
		#endregion

		#region MergeBodyItems(BodyItemCollection coll, c_T0A commandArg)
		/// <summary>
		/// The item counts are taken once before each loop, so items added while merging are not
		/// visited in this call. Text boxes are merged by recursing into their bodies.
		/// </summary>
		private void MergeBodyItems(BodyItemCollection coll, c_T0A commandArg)
		{
			BodyItem item = null;
			for (int i = 0, count = coll.Count; i < count; i++)
			{
				item = coll[i];
				if (item is Paragraph)
				{
					Paragraph para = item as Paragraph;

					for (int j = 0, nodeCount = para.Items.Count; j < nodeCount; j++)
					{
						MergeField storeMF = para.Items[j] as MergeField;
						if (storeMF != null)
						{
							if (storeMF.Prefix.StartsWith("Image")) this.MergeImageFieldValue(storeMF, para, commandArg);
							else this.MergeTextField(storeMF, commandArg);
						}
						else if (para.Items[j] is WordField)
						{
							WordField storeField = para.Items[j] as WordField;
							if (storeField.FieldType == FieldType.FieldNext)
							{
								// A Next field moves the command to its next record unless c_JGG
								// is true, so fields after it in the same section take the
								// following record's values; the field itself is then cleared.
								if (commandArg != null && !commandArg.c_JGG) commandArg.c_RM4();

								this.ClearField(storeField);
							}
							else if (storeField.FieldType == FieldType.FieldIf)
							{
								this.MergeIfField(para.Items[j] as IfField, commandArg);
							}
						}
						else if (para.Items[j] is TextBox)
						{
							TextBox storeTextBox = para.Items[j] as TextBox;

							this.MergeBodyItems((BodyItemCollection)storeTextBox.Body.ChildNodes, commandArg);
						}
					}

					// Runs after the paragraph's items are merged, so it sees the merged fields.
					if (this.RemoveEmptyParagraphs)
						this.RemoveEmptyParagraph(para);
				}
				else if (item is Table)
				{
					Table storeTable = item as Table;
					if (storeTable != null) this.MergeTable(storeTable, commandArg);
				}
			}
		}
		#endregion

		#region MergeTable(Table table, c_T0A commandArg)
		/// <summary>
		/// Each cell's items are merged with the same command; nested tables are reached because
		/// MergeBodyItems handles Table items.
		/// </summary>
		private void MergeTable(Table table, c_T0A commandArg)
		{
			TableRow row0 = null;
			TableCell tableCell = null;

			for (int i = 0, count = table.Rows.Count; i < count; i++)
			{
				row0 = table.Rows[i];

				for (int j = 0, count2 = row0.Cells.Count; j < count2; j++)
				{
					tableCell = row0.Cells[j];
					this.MergeBodyItems((BodyItemCollection)tableCell.ChildNodes, commandArg);
				}
			}
		}
		#endregion

		#region MergeTextField(MergeField storeMF, c_T0A commandArg)
		/// <summary>
		/// Without a command the field is merged from the name and value arrays. Otherwise the
		/// mapped data field name is tried first, then each of the command's c_CGT names compared
		/// without regard to case, also against a field name in quotes. Example: a field named
		/// "\"CITY\"" matches the name "City". A match whose value is null counts as not found.
		/// </summary>
		private void MergeTextField(MergeField storeMF, c_T0A commandArg)
		{
			if (commandArg == null)
			{
				this.MergeTextField(storeMF);
				return;
			}

			string entityName = null;
			bool found = false;
			object fieldValue = null;

			entityName = this.GetMappedFieldName(storeMF.FieldName);
			if (entityName != null)
			{
				fieldValue = commandArg.c_SM4(entityName);
			}

			if (fieldValue == null)
			{
				for (int index = 0, len = commandArg.c_CGT.Length; index < len; index++)
				{
					entityName = commandArg.c_CGT[index];

					string storeMFName = storeMF.FieldName.ToUpper();
					string entityName2 = entityName.ToUpper();

					if (storeMFName == entityName2 || storeMFName == "\"" + entityName2 + "\"")
					{
						fieldValue = commandArg.c_SM4(entityName);
						break;
					}
				}
			}

			if (fieldValue != null)
			{
				// c_EWW set true keeps this field from being merged again or cleared by
				// ClearField; the text comes from the event arguments, so a MergeField handler can
				// change it.
				if (!storeMF.c_EWW)
				{
					MergeFieldEventArgs mergeFieldEventArgs = RaiseMergeField(storeMF, fieldValue, commandArg);

					storeMF.Text = mergeFieldEventArgs.Text;

					storeMF.c_EWW = true;
				}
				found = true;
			}

			// An unmatched field is emptied only when ClearFields is true; otherwise its text
			// stays as it was.
			if (!found)
			{
				if (this.ClearFields)
					this.ClearField(storeMF);
			}
		}
		#endregion

		#region MergeIfField(IfField storeField, c_T0A commandArg)
		/// <summary>
		/// Sets the Text of each IfFieldPart whose MergeFieldName matches one of the command's
		/// c_CGT names, compared without regard to case, to the value's ToString. With no parts or
		/// no command the field is left unchanged.
		/// </summary>
		private void MergeIfField(IfField storeField, c_T0A commandArg)
		{
			if (storeField.MergeFields.Count == 0)
			{
				return; // There was not expression to evaluate.
			}
			if (commandArg == null)
			{
				return;
			}

			string entityName = null;
			for (int j = 0, count2 = commandArg.c_CGT.Length; j < count2; j++)
			{
				entityName = commandArg.c_CGT[j];
				string entityName2 = entityName.ToUpper();
				string entityName3 = string.Empty;
				IfFieldPart expression = null;
				for (int k = 0, count3 = storeField.MergeFields.Count; k < count3; k++)
				{
					expression = storeField.MergeFields[k];
					if (expression.MergeFieldName != null)
					{
						entityName3 = expression.MergeFieldName.ToUpper();
						if (entityName3 == entityName2)
						{
							object fieldValue = commandArg.c_SM4(entityName);
							expression.Text = fieldValue.ToString();
						}
					}
				}
			}
		}
		#endregion

		#region MergeImageFieldValue(MergeField storeMF, Paragraph templatePara, c_T0A commandArg)
		/// <summary>
		/// With no command and no MergeImageField handler, the field is treated as text and merged
		/// from the arrays. With no command but a handler, the handler gets a null value and
		/// decides the result. Otherwise the value is found as for text fields, turned into a c_XYA
		/// when GetImageData can, passed to the handler and applied.
		/// </summary>
		private void MergeImageFieldValue(MergeField storeMF, Paragraph templatePara, c_T0A commandArg)
		{
			if (commandArg == null && MergeImageField == null)
			{
				MergeTextField(storeMF);
				return;
			}

			MergeImageFieldEventArgs mergeImageFieldEventArgs = null;

			if (commandArg == null && MergeImageField != null)
			{
				mergeImageFieldEventArgs = RaiseMergeImageField(storeMF, null, commandArg);

				ApplyImageFieldResult(storeMF, templatePara, mergeImageFieldEventArgs);

				return;
			}

			bool done = false;
			string fieldName = storeMF.FieldName;
			string entityName = null;
			object fieldValue = null;

			entityName = this.GetMappedFieldName(fieldName);
			if (entityName != null)
			{
				fieldValue = commandArg.c_SM4(entityName);
			}

			if (fieldValue == null)
			{
				for (int j = 0, count2 = commandArg.c_CGT.Length; j < count2; j++)
				{
					entityName = commandArg.c_CGT[j];
					if (entityName.ToUpper() == fieldName.ToUpper())
					{
						fieldValue = commandArg.c_SM4(entityName);
						break;
					}
				}
			}

			// When GetImageData gives null, the raw value is passed to the handler unchanged.
			if (fieldValue != null)
			{
				c_XYA image = this.GetImageData(fieldValue);
				if (image != null)
				{
					fieldValue = image;
				}

				mergeImageFieldEventArgs = RaiseMergeImageField(storeMF, fieldValue, commandArg);

				ApplyImageFieldResult(storeMF, templatePara, mergeImageFieldEventArgs);

				done = true;
			}

			if (!done)
			{
				if (this.ClearFields)
					this.ClearField(storeMF);
			}
		}
		#endregion

		#region ApplyImageFieldResult(MergeField storeMF, Paragraph templatePara, MergeImageFieldEventArgs args)
		/// <summary>
		/// UseText puts args.Text into the field. Otherwise, unless Skip is set, the field is
		/// removed and a new Picture is inserted at the same index; an image is loaded into it only
		/// when args.c_XYA is not null.
		/// </summary>
		private void ApplyImageFieldResult(MergeField storeMF, Paragraph templatePara, MergeImageFieldEventArgs args)
		{
			if (args.UseText)
			{
				storeMF.Text = args.Text;
			}
			else
			{
				if (!args.Skip)
				{
					// The index is found again here because the field is replaced in its
					// paragraph's item list.
					int itemIndex = templatePara.Items.IndexOf(storeMF);

					templatePara.Items.RemoveAt(itemIndex);

					Picture picture = this.Document.CreateParagraphItem(ParagraphItemType.Picture) as Picture;

					templatePara.Items.Insert(itemIndex, picture);

					if (args.c_XYA != null)
						picture.LoadImage(args.c_XYA.c_KZ1);
				}
			}
		}
		#endregion

		#region MergeTextField(MergeField storeMF) merges a field from the field name and value arrays
		/// <summary>
		/// Used when no command is given. When ClearFields is on and no values were given, the
		/// field is emptied at once. Otherwise the mapped name is looked up first and then the
		/// field's own name, both without regard to case; the first matching index wins.
		/// </summary>
		private void MergeTextField(MergeField storeMF)
		{
			if (ClearFields && m_FieldValues == null)
			{
				storeMF.Text = "";
				storeMF.c_EWW = true;
				return;
			}

			int index = -1;

			string entityName = null;

			entityName = this.GetMappedFieldName(storeMF.FieldName);
			if (entityName != null)
			{
				for (int i = 0; i < m_FieldNames.Length; i++)
				{
					if (m_FieldNames[i].ToUpper() == entityName.ToUpper())
					{
						index = i;
						break;
					}
				}
			}

			if (index == -1)
			{
				for (int i = 0; i < m_FieldNames.Length; i++)
				{
					if (m_FieldNames[i].ToUpper() == storeMF.FieldName.ToUpper())
					{
						index = i;
						break;
					}
				}
			}

			if (index != -1)
			{

				// The event arguments carry an empty group name and the matched index as the
				// record position.
				MergeFieldEventArgs eventArgs = new MergeFieldEventArgs(Document, "", index, storeMF, m_FieldValues[index]);

				if (MergeField != null)
				{
					MergeField(this, eventArgs);
				}

				storeMF.Text = eventArgs.Text;

				storeMF.c_EWW = true;

			}

			else if (this.ClearFields)
				this.ClearField(storeMF);
		}
		#endregion
		
		#region CacheSections(WordDocument document) empties m_TempCollection_Sections and copy sections from WordDocument to collection.
		/// <summary>
		/// Empties the cache and copies the document's current sections into it, so later merges do
		/// not change the cached copies' fields.
		/// </summary>
		private void CacheSections(WordDocument document)
		{
			if (document == null)
				throw new ArgumentNullException("document");

			this.m_TempCollection_Sections.Clear();

			document.Sections.CopyNodesTo(this.m_TempCollection_Sections);
		}
		#endregion

		#region AppendCachedSections(WordDocument document) copies sections from m_TempCollection_Sections to WordDocument
		/// <summary>
		/// Each cached section is cloned before it is added, so the cache itself stays unmerged for
		/// the next record.
		/// </summary>
		private void AppendCachedSections(WordDocument document)
		{
			if (document == null)
				throw new ArgumentNullException("document");

			Section section = null;
			for (int i = 0, sectionCount = this.m_TempCollection_Sections.Count; i < sectionCount; i++)
			{
				section = this.m_TempCollection_Sections[i];
				document.Sections.Add(section.Clone());
			}
		}
		#endregion

		/// <summary>
		/// Compares exact types, so only byte[], Picture and c_XYA are converted; any other value
		/// gives null. Bytes that the c_XYA constructor rejects also give null.
		/// </summary>
		private c_XYA GetImageData(object value)
		{
			Type valueType = value.GetType();
			if (valueType == typeof(byte[]))
			{
				MemoryStream stream = new MemoryStream((byte[])value);
				try
				{
					return new c_XYA(stream);
				}
				catch
				{
					return null;
				}
			}
			if (valueType == typeof(Picture))
			{
				Picture picture = (Picture)value;
				return picture.c_XYA;
			}
			if (valueType == typeof(c_XYA))
			{
				return value as c_XYA;
			}

			return null;
		}

		/// <summary>
		/// Recurses through table cells and text boxes. With a group name, only fields between that
		/// group's start and end field are added; with a null name, each field's name is added.
		/// </summary>
		private void CollectFieldNames(List<string> mergeNames, BodyItem bodyItem, string fieldName)
		{
			if (bodyItem is Table)
			{
				Table table = bodyItem as Table;
				TableRow row = null;
				TableCell cell = null;
				BodyItem item = null;
				for (int rowIndex = 0, count = table.Rows.Count; rowIndex < count; rowIndex++)
				{
					row = table.Rows[rowIndex];
					for (int cellIndex = 0, count2 = row.Cells.Count; cellIndex < count2; cellIndex++)
					{
						cell = row.Cells[cellIndex];
						for (int itemIndex = 0, count3 = cell.Paragraphs.Count; itemIndex < count3; itemIndex++)
						{
							// cell.Paragraphs.Count bounds the loop, while the items are read from
							// cell.c_FTD.
							item = cell.c_FTD[itemIndex];
							this.CollectFieldNames(mergeNames, item, fieldName);
						}
					}
				}
			}

			else
			{
				for (int i = 0, count = ((bodyItem as Paragraph).Items.Count); i < count; i++)
				{
					ParagraphItem paraItem = (bodyItem as Paragraph)[i];

					if (paraItem is MergeField)
					{
						MergeField mergeField = paraItem as MergeField;
						// A field carrying the requested group name toggles the two block flags at
						// its start and end field instead of being added.
						if (mergeField.FieldName == fieldName)
						{
							if (!m_BlockStartMfFound && IsGroupStart(mergeField))
							{
								m_BlockStartMfFound = true;
								m_BlockEndMfFound = false;
							}
							if (!m_BlockEndMfFound && IsGroupEnd(mergeField))
							{
								m_BlockEndMfFound = true;
								m_BlockStartMfFound = false;
							}
						}
						else
						{
							if (fieldName != null)
							{
								if (this.m_BlockStartMfFound && !this.m_BlockEndMfFound)
								{
									mergeNames.Add(mergeField.FieldName);
								}
							}
							else
							{
								mergeNames.Add(mergeField.FieldName);
							}
						}
					}
					else if (paraItem is TextBox)
					{
						TextBox storeTextBox = (paraItem as TextBox);
						for (int j = 0, bodyCount = storeTextBox.Body.c_FTD.Count; j < bodyCount; j++)
						{
							CollectFieldNames(mergeNames, storeTextBox.Body.c_FTD[j], fieldName);
						}
					}
				}
			}
		}

		/// <summary>
		/// A group starts at a merge field whose prefix is "TableStart" or "BeginGroup", compared
		/// with case.
		/// </summary>
		private static bool IsGroupStart(MergeField storeMF)
		{
			string prefix = storeMF.Prefix;
			return (prefix == "TableStart" || prefix == "BeginGroup");
		}

		/// <summary>
		/// A group ends at a merge field whose prefix is "TableEnd" or "EndGroup", compared with
		/// case.
		/// </summary>
		private static bool IsGroupEnd(MergeField storeMF)
		{
			string prefix = storeMF.Prefix;
			return (prefix == "TableEnd" || prefix == "EndGroup");
		}

		/// <summary>
		/// Returns true when the command has records, or when neither ClearFields nor
		/// RemoveEmptyParagraphs is set. Otherwise it clears the fields, and marks or removes empty
		/// paragraphs, in the group's region and returns false, so an empty group leaves no field
		/// text behind.
		/// </summary>
		private bool CanMergeGroup(c_T0A commandArg)
		{
			if (commandArg.c_ZM2 > 0)
			{
				return true;
			}
			if (!this.ClearFields && !this.RemoveEmptyParagraphs)
			{
				return true;
			}

			EntityCommand_Base templateData = this.m_EntityCommand;
			if (templateData.BodySelection != null)
			{
				// For a body selection, fields are cleared in the whole body that holds the
				// selection.
				this.ClearFieldsIn(templateData.BodySelection.Body.c_FTD);
				if (this.RemoveEmptyParagraphs)
					this.RemoveEmptyParagraph(templateData.BodySelection.Body.c_FTD);
			}
			else if (templateData.TableSelection != null)
			{
				int startRowIndex = templateData.TableSelection.StartRowIndex;
				for (int endRowIndex = templateData.TableSelection.EndRowIndex, rowIndex = startRowIndex; rowIndex <= endRowIndex; rowIndex++)
				{
					// For a table selection, only the rows from StartRowIndex to EndRowIndex are
					// cleared.
					this.ClearFieldsIn(templateData.TableSelection.SourceTable.Rows[rowIndex]);
					if (this.RemoveEmptyParagraphs)
						this.RemoveEmptyParagraph(templateData.TableSelection.SourceTable.Rows[rowIndex]);
				}
			}
			return false;
		}

		private void ClearFieldsIn(TableRow row)
		{
			TableCell cell = null;
			for (int i = 0, count = row.Cells.Count; i < count; i++)
			{
				cell = row.Cells[i];
				this.ClearFieldsIn(cell.c_FTD);
			}
		}

		/// <summary>
		/// Clears merge and Next fields in paragraphs and, row by row, in nested tables. IfFields
		/// are left as they are.
		/// </summary>
		private void ClearFieldsIn(BodyItemCollection array)
		{
			BodyItem item = null;
			for (int i = 0, count = array.Count; i < count; i++)
			{
				item = array[i];
				if (item is Paragraph)
				{
					this.ClearFieldsIn(item as Paragraph);
				}
				else if (item is Table)
				{
					Table table = item as Table;
					for (int j = 0, count2 = table.Rows.Count; j < count2; j++)
					{
						this.ClearFieldsIn(table.Rows[j]);
					}
				}
			}
		}

		#region ClearField(WordField field)
		/// <summary>
		/// Recurses into text boxes, so fields inside them are cleared as well.
		/// </summary>
		private void ClearFieldsIn(Paragraph para)
		{
			WordField field = null;
			for (int i = 0, count = para.Items.Count; i < count; i++)
			{
				if (para.Items[i] is WordField)
				{
					field = para.Items[i] as WordField;
					if (field.FieldType == FieldType.FieldMergeField ||
						field.FieldType == FieldType.FieldNext)
						this.ClearField(field);
				}
				else if( para.Items[i] is TextBox )
				{
					this.ClearFieldsIn((para.Items[i] as TextBox).Body.c_FTD);
				}
			}
		}

		/// <summary>
		/// A field whose c_EWW is already true is left unchanged, so merged values are never
		/// erased. Otherwise its text is emptied and c_EWW is set true.
		/// </summary>
		private void ClearField(WordField field)
		{
			if (field.c_EWW)
			{
				return;
			}

			field.Text = string.Empty;
			field.c_EWW = true;
			// A nested merge's cleared group field (in a group with no records) loses its name, as OnGroupFound's
			// do, so no later group is found there.
			MergeField mergeField = field as MergeField;
			if (m_IsExecuteNestedGroup && mergeField != null && (IsGroupStart(mergeField) || IsGroupEnd(mergeField)))
				mergeField.FieldName = string.Empty;
		}
		#endregion

		#region RemoveEmptyParagraph(Paragraph para)
		/// <summary>
		/// Marks the <paramref name="para"/> when its first item is a merge field.
		/// </summary>
		/// <param name="para"></param>
		private void RemoveEmptyParagraph(Paragraph para)
		{
			// Sets IsEmptiedByMerge when the first item is a merge field; the paragraph is not
			// removed here and its text is not checked.
			if (para.Items.Count > 0 && para.Items[0] is MergeField)
				para.IsEmptiedByMerge = true;
		}

		private void RemoveEmptyParagraph(TableRow row)
		{
			TableCell cell = null;
			for (int i = 0, count = row.Cells.Count; i < count; i++)
			{
				cell = row.Cells[i];
				this.RemoveEmptyParagraph(cell.c_FTD);
			}
		}

		/// <summary>
		/// A removed paragraph shifts the later items down, so i and count are lowered to examine
		/// the same index again.
		/// </summary>
		private void RemoveEmptyParagraph(BodyItemCollection bodyItems)
		{
			BodyItem item = null;
			for (int i = 0, count = bodyItems.Count; i < count; i++)
			{
				item = bodyItems[i];
				if (item is Paragraph)
				{
					if (this.RemoveEmptyParagraph(bodyItems, i))
					{
						i--;
						count--;
					}
				}
				else if (item is Table)
				{
					Table table = item as Table;
					for (int j = 0, count2 = table.Rows.Count; j < count2; j++)
					{
						this.RemoveEmptyParagraph(table.Rows[j]);
					}
				}
			}
		}

		private bool RemoveEmptyParagraph(BodyItemCollection bodyItems, int index)
		{
			Paragraph para = (bodyItems[index]) as Paragraph;

			// A paragraph is removed only when it has items, its text is empty and its first item
			// is a merge field.
			if (para.Items.Count > 0 && para.Text == string.Empty && para.Items[0] is MergeField)
			{
				bodyItems.Remove(para);
				return true;
			}
			return false;
		}
		#endregion

		#region GetMappedFieldName(string value)
		/// <summary>
		/// Returns null when no mapping exists or the name is not a key; the lookup is exact,
		/// unlike the case-insensitive name match.
		/// </summary>
		private string GetMappedFieldName(string value)
		{
			if (m_TempCollection_MappedFields != null && m_TempCollection_MappedFields.ContainsKey(value))
				return m_TempCollection_MappedFields[value];
			return null;
		}
		#endregion

		#region class EntityCommand_Base
		/// <summary>
		/// Scans a body or a range of table rows for the start and end field whose FieldName equals
		/// the command's c_PM4. At the end field it records a body or table selection and calls the
		/// handler, which repeats the region; it then clears the selection and resumes after the
		/// region, so each occurrence of the group in the scanned part is handled in turn.
		/// </summary>
		internal class EntityCommand_Base
		{
			private TextBodySelection m_BodySelection;
			private MailMerge.EntityCommand_Table m_TableSelection;
			private Body m_StartBody;
			private Body m_Body;
			private MergeField m_StartField;
			private MergeField m_EndField;
			private int m_ItemIndex;
			private string m_GroupName;
			private EntityCommand_Base.GroupFoundHandler m_GroupFound;
			private c_T0A m_Command;
			/// <summary>
			/// The index fields use -1 for not yet seen; Reset restores these values before each
			/// scan.
			/// </summary>
			private int m_StartItemIndex = -1;
			private int m_ParagraphItemIndex = -1;
			private int m_StartParagraphItemIndex = -1;
			private int m_RowIndex = -1;
			private int m_StartRowIndex = -1;
			/// <summary>
			/// Set by OnEndField to the number of body items from the start field's item to the end
			/// field's item; it stays -1 when no end field is found.
			/// </summary>
			private int m_ItemCount = -1;

			internal delegate void GroupFoundHandler(c_T0A eCommand);
			
			internal TextBodySelection BodySelection
			{
				get
				{
					return m_BodySelection; 
				}
			}

			internal MailMerge.EntityCommand_Table TableSelection 
			{
				get
				{
					return m_TableSelection;
				} 
			}

			internal MergeField StartField 
			{
				get
				{
					return m_StartField;
				} 
			}

			internal MergeField EndField 
			{
				get
				{
					return m_EndField;
				} 
			
				set
				{
					m_EndField = value;
				} 
			}

			internal int ItemIndex
			{
				get
				{
					return m_ItemIndex;
				}
				set
				{
					m_ItemIndex = value;
				}
			}

			internal bool IsEndFound
			{
				get
				{
					return !(m_EndField == null);
				}
			}

			internal string GroupName
			{
				get
				{
					return m_GroupName;
				}
				set
				{
					m_GroupName = value;
				}
			}

			internal int ItemCount
			{
				get
				{
					return m_ItemCount;
				}
			}
			
			/// <summary>
			/// The handler is attached once and called at each end field found.
			/// </summary>
			internal EntityCommand_Base(EntityCommand_Base.GroupFoundHandler groupFoundHandler)
			{					
				this.m_GroupFound += groupFoundHandler;
			}

			/// <summary>
			/// Clears every selection and index, stores the command, and takes the group name to
			/// search for from the command's c_PM4.
			/// </summary>
			private void Reset(c_T0A commandArg)
			{
				this.m_BodySelection = null;
				this.m_TableSelection = null;
				this.m_StartField = null;
				this.m_EndField = null;
				this.m_ItemIndex = 0; // body item index

				this.m_StartItemIndex = -1;
				this.m_ParagraphItemIndex = -1;
				this.m_StartParagraphItemIndex = -1;
				this.m_RowIndex = -1;
				this.m_ItemCount = -1;

				this.m_Command = commandArg;

				this.m_GroupName = this.m_Command.c_PM4;
			}

			/// <summary>
			/// Reset runs first, so a locator can be reused for another body or command.
			/// </summary>
			internal void Locate(Body body, c_T0A commandArg)
			{
				Reset(commandArg);

				this.m_StartBody = this.m_Body = body;
				
				this.ScanBodyItems(this.m_Body.c_FTD);
			}

			internal void Locate(Table table, int storeFromRowIndex, int lastRowIndex, c_T0A commandArg)
			{
				Reset(commandArg);

				ScanTableRows(table, storeFromRowIndex, lastRowIndex);
			}

			/// <summary>
			/// Bookmark start and end items are removed from each scanned paragraph, and the index
			/// steps back to read the item that moved into place. A text box is scanned with
			/// m_ItemIndex reset and then restored to the outer index. Any body item other than a
			/// paragraph or table throws.
			/// </summary>
			private void ScanBodyItems(BodyItemCollection bodyItems)
			{
				BodyItem item = null;
				for (int i = 0, count = bodyItems.Count; i < count; i++)
				{
					item = bodyItems[i];
					this.m_ItemIndex = i;
					switch (item.NodeType)
					{
						#region Paragraph
						case NodeType.Paragraph:
							Paragraph para = item as Paragraph;
							for (int j = 0; j < para.Items.Count; j++)
							{
								ParagraphItem paraItem = (para.Items[j] as ParagraphItem);

								if (paraItem is BookmarkStart || paraItem is BookmarkEnd)
								{
									para.Items.RemoveAt(j);
									j--;
									continue;
								}
								else
								{
									this.m_ParagraphItemIndex = j;

									if (paraItem is TextBox)
									{
										this.m_ItemIndex = 0;
										TextBox textbox = paraItem as TextBox;
										this.ScanBodyItems(textbox.Body.c_FTD);
										m_ItemIndex = i;
									}
									else
										CheckItem(paraItem);

									// After a body group the scan jumps to ItemEndIndex, which
									// RepeatBodyGroup has moved to the end of the last copy, so
									// repeated items are not scanned. When only a table selection
									// was made, the rest of this paragraph is skipped and
									// ScanTableRows handles the resume.
									if (this.IsEndFound)
									{
										if (m_BodySelection == null)
											break;
										i = m_BodySelection.ItemEndIndex;
										ClearSelection();
									}
								}
								
							}
							break;
						#endregion

						#region Table
						case NodeType.Table:
							{
								Table table = item as Table;
								// A table found in a body is scanned across all of its rows.
								this.ScanTableRows(table, 0, table.Rows.Count - 1);
								break;
							}
						#endregion

						#region default
						default:
							throw new Exception();
						#endregion
					}
				}
			}

			#region ScanTableRows(Table table, int fromRowIndex, int lastRowIndex)
			/// <summary>
			/// Scans each cell of the rows in the range. After a table group ends, lastRowIndex
			/// grows by the rows the repeat added and the scan resumes after
			/// TableSelection.StartRowIndex, the last merged block, which RepeatTableGroup wrote
			/// back.
			/// </summary>
			private void ScanTableRows(Table table, int fromRowIndex, int lastRowIndex)
			{
				int rowCount = table.Rows.Count;

				for (int i = fromRowIndex; i <= lastRowIndex; i++)
				{
					TableRow row0 = table.Rows[i];
					this.m_RowIndex = i;

					for (int j = 0, count = row0.Cells.Count; j < count; j++)
					{
						TableCell cell = row0.Cells[j];
						
						ScanBodyItems(cell.c_FTD);

						if (IsEndFound)
						{
							lastRowIndex += table.Rows.Count - rowCount;
							rowCount = table.Rows.Count;

							i = this.m_TableSelection.StartRowIndex;

							ClearSelection();

							break;
						}
					}
				}
			}
			#endregion

			#region ClearSelection()
			private void ClearSelection()
			{
				m_BodySelection = null;
				m_TableSelection = null;
				this.m_StartField = null;
				this.m_EndField = null;
			}
			#endregion

			/// <summary>
			/// Only merge fields named after the group matter. The first such start field opens the
			/// group, and the next such end field closes it and calls the handler.
			/// </summary>
			private void CheckItem(ParagraphItem paraItem)
			{
				if (paraItem.NodeType == NodeType.MergeField)
				{
					MergeField mf = paraItem as MergeField;
					
					if (mf.FieldName == this.m_GroupName)
					{
						if (this.m_StartField == null)
						{
							if (MailMerge.IsGroupStart(mf))
							{
								this.OnStartField(mf);
							}
						}
						else if (MailMerge.IsGroupEnd(mf))
						{
							this.OnEndField(mf);

							if(m_GroupFound != null)
								m_GroupFound(this.m_Command);
						}
						
					}
				}
			}

			/// <summary>
			/// Records where the group starts: the field, its owning body, and the item, paragraph
			/// item and row indexes reached so far.
			/// </summary>
			private void OnStartField(MergeField mf)
			{
				this.m_StartField = mf;

				this.m_StartBody = mf.OwnerParagraph.OwnerBody;

				this.m_StartItemIndex = this.m_ItemIndex;
				this.m_StartParagraphItemIndex = this.m_ParagraphItemIndex;
				this.m_StartRowIndex = this.m_RowIndex;
			}

			/// <summary>
			/// ItemCount is the end item index minus the start item index plus one; a start at item
			/// 2 and end at item 4 gives 3. Start and end in the same body give a body selection.
			/// Start and end in cells of rows with equal c_APW give a table selection from the
			/// start row to the end row. Any other pairing throws MailMergeException.
			/// </summary>
			private void OnEndField(MergeField mf)
			{
				this.m_EndField = mf;

				Body endBody = mf.OwnerParagraph.OwnerBody;
				this.m_ItemCount = this.m_ItemIndex - this.m_StartItemIndex + 1;

				if (endBody == this.m_StartBody)
				{
					this.m_BodySelection = new TextBodySelection(endBody, this.m_StartItemIndex, this.m_ItemIndex, this.m_StartParagraphItemIndex, this.m_ParagraphItemIndex);
				}
				else if (endBody.NodeType == NodeType.TableCell && m_StartBody.NodeType == NodeType.TableCell && (m_StartBody.Owner as TableRow).c_APW == (endBody.Owner as TableRow).c_APW)
				{
					this.ExtendMergedRows(endBody as TableCell);

					this.m_TableSelection = new MailMerge.EntityCommand_Table(endBody.Owner.Owner as Table, this.m_StartRowIndex, this.m_RowIndex);
				}
				else throw new MailMergeException();
			}

			#region ExtendMergedRows(TableCell cell)
			/// <summary>
			/// When the end row has a vertically merged cell, the end row index is moved over each
			/// following row that also has one, stopping at the first row without one.
			/// </summary>
			private void ExtendMergedRows(TableCell cell)
			{
				TableRow row = cell.OwnerRow;
				bool found = false;
				foreach (TableCell rowCell in row.Cells)
				{
					if (rowCell.CellFormat.VerticalMerge != CellMerge.None)
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					return;
				}
				while (row.NextSibling != null)
				{
					row = row.NextSibling as TableRow;
					found = false;
					foreach (TableCell rowCell in row.Cells)
					{
						if (rowCell.CellFormat.VerticalMerge != CellMerge.None)
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						break;
					}
					this.m_RowIndex++;
				}
			}
			#endregion

		}
		#endregion

		#region class EntityCommand_Table
		/// <summary>
		/// A run of rows from StartRowIndex to EndRowIndex, both inclusive, in SourceTable.
		/// </summary>
		internal class EntityCommand_Table
		{
			internal Table SourceTable;
			internal int StartRowIndex;
			internal int EndRowIndex;

			internal EntityCommand_Table(Table table, int fromRowIndex, int lastRowIndex)
			{
				SourceTable = table;
				StartRowIndex = fromRowIndex;
				EndRowIndex = lastRowIndex;
				
				Validate();
			}

			/// <summary>
			/// Both indexes must lie from 0 to the row count minus one, or
			/// ArgumentOutOfRangeException is thrown naming the bad index.
			/// </summary>
			private void Validate()
			{
				if (StartRowIndex < 0 || StartRowIndex >= SourceTable.Rows.Count)
				{
					throw new ArgumentOutOfRangeException("StartRowIndex");
				}
				if (EndRowIndex < 0 || EndRowIndex >= SourceTable.Rows.Count)
				{
					throw new ArgumentOutOfRangeException("EndRowIndex");
				}
			}
		}
		#endregion
	}
}
