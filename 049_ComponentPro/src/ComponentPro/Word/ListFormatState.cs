/*
 * Tracks the list numbering for paragraph properties being built by writing a list index (c_R8W)
 * and a level (c_THX) into one shared c_H5A, creating lists in the ListTable when needed. Two
 * dictionaries reuse list indexes, one keyed by list key and one by style name, so repeated
 * formats point at the same list. A saved index and level let Restore return to the last started
 * list or the last explicitly set level.
 */
using ComponentPro.DF.DocumentModel.Word.Main;
using System.Collections.Generic;

namespace ComponentPro.Word
{
    internal class ListFormatState {
      private ListTable listTable;
      private c_H5A listProperties;
      private short savedListIndex = 0;
      private byte savedLevel = 0;
      private Dictionary<string, short> listsByKey = new Dictionary<string, short>();
      private Dictionary<string, short> listsByStyle = new Dictionary<string, short>();
      internal ListFormatState(ListTable table, c_H5A properties) {
        this.listTable = table;
        this.listProperties = properties;
      }
      public byte Level {
        get { return this.listProperties.c_THX; }
        set {
          // Only levels 0 through 7 are accepted; other values are ignored silently. DecreaseLevel
          // at 0 computes (byte)(0 - 1) = 255, which fails the check, so the level stays 0;
          // IncreaseLevel at 7 gives 8 and is ignored too.
          if (value >= 8 || value < 0)
            return;
          this.listProperties.c_THX = value;
          savedLevel = this.listProperties.c_THX;
        }
      }

      /// <summary>
      /// 管理style中的已插入的列表编号。如果样式中存在，则修改引用的列表编号。
      /// </summary>
      internal Dictionary<string, short> StyleLists
      {
        get { return listsByStyle; }
      }

      public void StartBulletedList() {
        // ListTable returns a 1-based index, which becomes the saved index; savedLevel is not
        // reset, so Restore pairs the new list with the previously saved level.
        this.listProperties.c_R8W = this.listTable.AddBulletedList();
        savedListIndex = this.listProperties.c_R8W;
        this.listProperties.c_THX = 0; // 初始化第0层
      }

      public void Restore() {
        // Undoes Clear or any Apply by writing back the saved index and level.
        this.listProperties.c_R8W = savedListIndex;
        this.listProperties.c_THX = savedLevel;
      }

      public void  StartNumberedList() {
        this.listProperties.c_R8W = this.listTable.AddNumberedList();
        savedListIndex = this.listProperties.c_R8W;
        this.listProperties.c_THX = 0; // 初始化第0层
      }

      public void IncreaseLevel() {
        Level += 1;
      }
      public void DecreaseLevel() {
        Level -= 1;
      }

      /// <summary>
      /// 清除，取消当前列表状态
      /// </summary>
      public void Clear()
      {
        // The saved values are kept, so Restore can bring the list back afterwards.
        this.listProperties.c_R8W = 0;
        this.listProperties.c_THX = 0;
      }

      internal void Apply(c_X4A abstractList, ListFormat listFormat, c_LCB node)
      {
        // A list key is tried first, and an override is created and cached on its first use.
        // Without a key, a list registered for the custom style is reused. If neither applies, the
        // current list index stays as it is, but the level is always taken from listFormat.
        string key = listFormat.c_U9X;
        
        if (key != null)
        {

          if (listsByKey.ContainsKey(key))
            this.listProperties.c_R8W = listsByKey[key];
          else
          {
            this.listProperties.c_R8W = listTable.AddListOverride(abstractList, listFormat, node);
            listsByKey.Add(key, this.listProperties.c_R8W);
          }
        }
        else if (listsByStyle.ContainsKey(listFormat.CustomStyleName))
        {
          this.listProperties.c_R8W = listsByStyle[listFormat.CustomStyleName];
        }
        
        this.listProperties.c_THX = (byte)listFormat.ListLevelNumber;
      } 

      internal int AddList(c_X4A abstractList, ListFormat listFormat, c_LCB node, bool apply)
      {
        // The key maps only to the first list created for it, while the style name always maps to
        // the newest one. With apply false, the paragraph properties keep their current list and
        // level.
        short listIndex = listTable.AddList(abstractList, listFormat, node);

        if (apply)
        {
          this.listProperties.c_R8W = listIndex;
          this.listProperties.c_THX = (byte)listFormat.ListLevelNumber;
        }

        if (listFormat.c_U9X != null && !listsByKey.ContainsKey(listFormat.c_U9X))
          listsByKey.Add(listFormat.c_U9X, listIndex);

        if (!listsByStyle.ContainsKey(listFormat.CustomStyleName))
        {
          listsByStyle.Add(listFormat.CustomStyleName, listIndex); // style 对应的列表编号
        }
        else
        {
          listsByStyle[listFormat.CustomStyleName] = listIndex;
        }
        return listIndex;

      }

      internal int AddStyleList(c_X4A abstractList, ListFormat listFormat, c_LCB node)
      {
        short listIndex = listTable.AddList(abstractList, listFormat, node);
        
        // Dictionary.Add throws if the style name is already registered, unlike AddList, which
        // overwrites the entry.
        listsByStyle.Add(listFormat.CustomStyleName, listIndex); // style 对应的列表编号
        
        return listIndex;
      }

      internal void SetLevel(byte level, bool apply)
      {
        // Same 0–7 range as Level. With apply false, the current level is still captured as the
        // saved level.
        if (level >= 8 || level < 0)
          return;

        if (apply)
        {
          this.listProperties.c_THX = level;
        }

        savedLevel = this.listProperties.c_THX;
      }

      internal c_H5A Properties { get { return listProperties; } }
    }
}
