/*
 * Keeps most-recently-used histories for wizard combo boxes and moves them between in-memory
 * lists, the combo boxes and the CaseInfoSettings configuration section. Each remembered entry is
 * an IndexedValue whose string index ranks recency. The oldest entry is ranked 0, and a newly used
 * entry gets the current maximum plus one, after which the ranks above its old slot shift down so
 * the ranks stay contiguous. Independent histories map a combo box name to an ArrayList of values.
 * Dependent histories map a sub combo box name to a SortedList from main-box text to the sub-box
 * value chosen with it. Load methods fill the lists from the section, Fill...ComboBox methods copy
 * them into the boxes, Fill...History methods record the current text, and Save methods write the
 * lists back.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Forms;

namespace GALRALIX.WizardCaseInfo
{
	public class CaseInfoUtils
	{
        /// <summary>
        /// A list is trimmed back to this length only after an add pushes it past it, by dropping
        /// its entry ranked 0.
        /// </summary>
        private const int maxHistoryElements = 15;

		public CaseInfoUtils()
		{
			
		}

        /// <summary>
        /// Selects in subCB the value remembered for the item selected in mainCB. It requires a
        /// selection in mainCB and a stored pair for that text under subCB.Name, or the indexer or
        /// the null result of the casts fails. If the remembered value is no longer in subCB.Items,
        /// IndexOf gives -1, which clears the selection.
        /// </summary>
        public static void SetActiveComboBoxItem(ComboBox mainCB, ComboBox subCB, SortedList mainHistoryValues)
        {
            string dependent = (string)mainCB.Items[mainCB.SelectedIndex];
            SortedList subValues = mainHistoryValues[subCB.Name] as SortedList;
            IndexedValue indexedValue = subValues[dependent] as IndexedValue;
            subCB.SelectedIndex = subCB.Items.IndexOf(indexedValue.value);
        }

        /// <summary>
        /// Returns the highest rank in the list. An empty list returns 0, the same as a list
        /// holding only rank 0, so the next entry gets rank 1 either way.
        /// </summary>
        private static int GetMaxDependentIndex(SortedList subValues)
        {
            int max = 0;
            IDictionaryEnumerator iter = subValues.GetEnumerator();
            iter.Reset();
            while (iter.MoveNext())
            {
                IndexedValue indexedValue = (IndexedValue)iter.Value;
                int index = Convert.ToInt32(indexedValue.index);
                if (index > max)
                    max = index;
            }
            return max;
        }

        /// <summary>
        /// Closes the gap left at rank Index by moving every higher rank down one. Because
        /// IndexedValue is a reference type (it is used with as), the stored entries change in
        /// place. Example: ranks 0,1,2,3, where the entry at 1 is moved to 4, read 0,4,2,3, and
        /// renumbering with 1 gives 0,3,1,2.
        /// </summary>
        private static void DependentRenumbering(SortedList subValues, int Index)
        {
            IDictionaryEnumerator iter = subValues.GetEnumerator();
            iter.Reset();
            while (iter.MoveNext())
            {
                IndexedValue indexedValue = (IndexedValue)iter.Value;
                int index = Convert.ToInt32(indexedValue.index);
                if (index > Index)
                {
                    index--;
                    indexedValue.index = index.ToString();
                }
            }
        }

        /// <summary>
        /// Walks the sub lists in key order and, in the first one holding more than
        /// maxHistoryElements pairs, removes the pair ranked 0. Returning right after Remove means
        /// at most one pair is dropped per call, and the enumerator is never advanced over the
        /// changed list.
        /// </summary>
        private static void TrimDependentHistory(SortedList mainValues)
        {
            IDictionaryEnumerator outIter = mainValues.GetEnumerator();
            outIter.Reset();
            while (outIter.MoveNext())
            {
                CaseItem caseItem = new CaseItem();
                caseItem.Key = (string)outIter.Key;
                SortedList subValues = new SortedList();
                subValues = (SortedList)outIter.Value;
                IDictionaryEnumerator inIter = subValues.GetEnumerator();
                inIter.Reset();
                if (subValues.Count > maxHistoryElements)
                {
                    while (inIter.MoveNext())
                    {
                        IndexedValue indexedValue = (IndexedValue)inIter.Value;
                        int index = Convert.ToInt32(indexedValue.index);
                        if (index == 0)
                        {
                            string key = (string)inIter.Key;
                            subValues.Remove(key);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns a dependent history into a CaseItem tree: one child CaseItem per sub box name,
        /// each holding one Add per main-text and IndexedValue pair.
        /// </summary>
        public static void SaveDependentHistory(string mainKey, SortedList subValues)
        {
            CaseInfoSettings settings = (CaseInfoSettings)Common.Configuration.GetSection(typeof(CaseInfoSettings));
            // When the configuration has no CaseInfoSettings section yet, a new one is registered
            // so that the assignment at the end has a target.
            if (settings == null)
            {
                settings = new CaseInfoSettings();
                Common.Configuration.AddSection(settings);
            }
            CaseItem mainItem = new CaseItem();
            mainItem.Key = mainKey;
            IDictionaryEnumerator outIter = subValues.GetEnumerator();
            outIter.Reset();
            while (outIter.MoveNext())
            {
                SortedList innerList = new SortedList();
                innerList = (SortedList)outIter.Value;
                CaseItem subItem = new CaseItem();
                subItem.Key = (string)outIter.Key;
                IDictionaryEnumerator inIter = innerList.GetEnumerator();
                inIter.Reset();
                while (inIter.MoveNext())
                {
                    Add add = new Add();
                    add.key = (string)inIter.Key;
                    add.indexedValue = (IndexedValue)inIter.Value;
                    subItem.Adds.Add(add);
                }
                mainItem.CaseItems.Add(subItem);
            }
            // Replaces any tree already stored under mainKey, so pairs absent from subValues are
            // not kept.
            settings[mainKey] = mainItem;
        }

        /// <summary>
        /// Rebuilds the nested SortedLists from the tree stored under mainKey and does nothing if
        /// there is none. Within one stored item only the first Add for a key is kept.
        /// </summary>
        public static void LoadDependentHistory(string mainKey, SortedList mainValues)
        {
            CaseInfoSettings settings = (CaseInfoSettings)Common.Configuration.GetSection(typeof(CaseInfoSettings));
            if (settings == null)
            {
                settings = new CaseInfoSettings();
                Common.Configuration.AddSection(settings);
            }
            if (settings[mainKey] == null)
                return;
            for (int itemsCounter = 0; itemsCounter < settings[mainKey].CaseItems.Count; itemsCounter++)
            {
                CaseItem caseItem = (CaseItem)settings[mainKey].CaseItems[itemsCounter];
                SortedList subValues = new SortedList();
                for (int addCounter = 0; addCounter < caseItem.Adds.Count; addCounter++)
                {
                    Add add = new Add();
                    add = (Add)caseItem.Adds[addCounter];
                    if (!subValues.ContainsKey(add.key))
                        subValues.Add(add.key, add.indexedValue);
                }
                // A sub box name already in mainValues keeps its in-memory list, so loading never
                // overwrites current history.
                if (!mainValues.ContainsKey(caseItem.Key))
                    mainValues.Add(caseItem.Key, subValues);
            }
        }

        /// <summary>
        /// Clears both boxes and refills them from the list stored under subCB.Name. mainCB gets
        /// every main text and subCB every distinct remembered value, in the SortedList's key
        /// order. Both boxes stay empty when no list has that name.
        /// </summary>
        public static void FillDependentComboBox(ComboBox mainCB, ComboBox subCB, SortedList mainValues)
        {
            mainCB.Items.Clear();
            subCB.Items.Clear();
            IDictionaryEnumerator outIter = mainValues.GetEnumerator();
            outIter.Reset();
            while (outIter.MoveNext())
            {
                SortedList innerValues = new SortedList();
                innerValues = (SortedList)outIter.Value;
                if (subCB.Name == (string)outIter.Key)
                {
                    IDictionaryEnumerator inIter = innerValues.GetEnumerator();
                    inIter.Reset();
                    while (inIter.MoveNext())
                    {
                        if (!mainCB.Items.Contains((string)inIter.Key))
                            mainCB.Items.Add((string)inIter.Key);
                        IndexedValue indexedValue = (IndexedValue)inIter.Value;
                        if (!subCB.Items.Contains(indexedValue.value))
                            subCB.Items.Add(indexedValue.value);
                    }
                }
            }
        }

        /// <summary>
        /// Records subCB.Text as the value chosen with mainCB.Text and ranks that pair as the most
        /// recent. Empty main text records nothing.
        /// </summary>
        public static void FillDependentHistory(ComboBox mainCB, ComboBox subCB, SortedList mainHistoryValues)
        {
            if (mainCB.Text == "")
                return;
            int savedIndex = 0;
            // For main text that is already offered, the stored pair is replaced by a new
            // IndexedValue ranked max+1. If no pair is stored for that text, nothing changes.
            if (mainCB.Items.Contains(mainCB.Text))
            {
                string mainKey = mainCB.Text;
                SortedList subValues = mainHistoryValues[subCB.Name] as SortedList;
                if (subValues[mainKey] != null)
                {
                    IndexedValue newIndexedValue = new IndexedValue();
                    savedIndex = Convert.ToInt32(((IndexedValue)subValues[mainKey]).index);
                    newIndexedValue.index = Convert.ToString(GetMaxDependentIndex(subValues) + 1);
                    newIndexedValue.value = subCB.Text;
                    subValues[mainKey] = newIndexedValue;
                    // The trim scans every sub list, not just this one. The renumbering then
                    // closes the gap at savedIndex in this list only.
                    TrimDependentHistory(mainHistoryValues);
                    DependentRenumbering(subValues, savedIndex);
                }
            }
            else
            {
                // For new main text, the pair is appended with rank max+1. SortedList.Add throws
                // if mainCB.Text is already a key, so this branch depends on mainCB.Items listing
                // every stored key.
                SortedList subValues = (SortedList)mainHistoryValues[subCB.Name];
                if (subValues != null)
                {
                    IndexedValue newIndexedValue = new IndexedValue();
                    newIndexedValue.index = Convert.ToString(GetMaxDependentIndex(subValues) + 1);
                    newIndexedValue.value = subCB.Text;
                    subValues.Add(mainCB.Text, newIndexedValue);
                    // Example: adding a 16th pair to a list ranked 0..14 gives it rank 15. When
                    // this is the only oversize list, the trim drops rank 0 and renumbering from 0
                    // turns 1..15 into 0..14.
                    if (subValues.Count > maxHistoryElements)
                    {
                        TrimDependentHistory(mainHistoryValues);
                        DependentRenumbering(subValues, 0);
                    }
                }
                else
                {
                    // The first pair for this sub box starts a new list at rank 0.
                    IndexedValue newIndexedValue = new IndexedValue();
                    newIndexedValue.index = "0";
                    newIndexedValue.value = subCB.Text;
                    SortedList newHistoryList = new SortedList();
                    newHistoryList.Add(mainCB.Text, newIndexedValue);
                    mainHistoryValues.Add(subCB.Name, newHistoryList);
                }
            }
        }

        /// <summary>
        /// Works like GetMaxDependentIndex over an ArrayList and also returns 0 for a null list.
        /// </summary>
        private static int GetMaxIndependentIndex(ArrayList subValues)
        {
            if (subValues != null)
            {
                int max = 0;
                for (int iter = 0; iter < subValues.Count; iter++)
                {
                    int index = Convert.ToInt32(((IndexedValue)subValues[iter]).index);
                    if (index > max)
                        max = index;
                }
                return max;
            }
            else
                return 0;
        }

        /// <summary>
        /// Moves every rank above Index down one, changing the stored IndexedValue objects in
        /// place.
        /// </summary>
        private static void IndependentRenumbering(ArrayList subValues, int Index)
        {
            for (int iter = 0; iter < subValues.Count; iter++)
            {
                IndexedValue indexedValue = (IndexedValue)subValues[iter];
                int index = Convert.ToInt32(indexedValue.index);
                if (index > Index)
                {
                    index--;
                    indexedValue.index = index.ToString();
                }
            }
        }

        /// <summary>
        /// Acts only when the list is over the limit, and then removes just the first entry whose
        /// index string is "0".
        /// </summary>
        private static void TrimIndependentHistory(ArrayList subValues)
        {
            if (subValues.Count <= maxHistoryElements)
                return;
            else
            {
                for (int iter = 0; iter < subValues.Count; iter++)
                {
                    IndexedValue indexedValue = (IndexedValue)subValues[iter];
                    if (indexedValue.index == "0")
                    {
                        subValues.Remove(indexedValue);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Writes every box's list into one CaseItem stored under the fixed key
        /// "IndependentComboBoxes", with one child per box name and the IndexedValues copied in
        /// list order. The whole entry is replaced on each call, so boxes absent from mainValues
        /// drop out of it.
        /// </summary>
        public static void SaveIndependentHistory(SortedList mainValues)
        {
            CaseInfoSettings settings = (CaseInfoSettings)Common.Configuration.GetSection(typeof(CaseInfoSettings));
            if (settings == null)
            {
                settings = new CaseInfoSettings();
                Common.Configuration.AddSection(settings);
            }
            CaseItem allItems = new CaseItem();
            
            IDictionaryEnumerator outIter = mainValues.GetEnumerator();
            outIter.Reset();
            while (outIter.MoveNext())
            {
                CaseItem idxItem = new CaseItem();
                idxItem.Key = (string)outIter.Key;
                ArrayList innerValues = (ArrayList)outIter.Value;
                for (int inIter = 0; inIter < innerValues.Count; inIter++)
                {
                    IndexedValue indexedValue = (IndexedValue)innerValues[inIter];
                    idxItem.IndexedValues.Add(indexedValue);
                }
                allItems.CaseItems.Add(idxItem);
            }
            settings["IndependentComboBoxes"] = allItems;
        }

        /// <summary>
        /// Rebuilds one new ArrayList per stored child under that child's box name. A name already
        /// in mainValues keeps its current list.
        /// </summary>
        public static void LoadIndependentHistory(SortedList mainValues)
        {
            CaseInfoSettings settings = (CaseInfoSettings)Common.Configuration.GetSection(typeof(CaseInfoSettings));
            if (settings == null)
            {
                settings = new CaseInfoSettings();
                Common.Configuration.AddSection(settings);
            }
            if (settings["IndependentComboBoxes"] == null)
                return;
            for (int mainCounter = 0; mainCounter < settings["IndependentComboBoxes"].CaseItems.Count; mainCounter++)
            {
                CaseItem caseItem = (CaseItem)settings["IndependentComboBoxes"].CaseItems[mainCounter];
                ArrayList innerList = new ArrayList();
                for (int innerCounter = 0; innerCounter < caseItem.IndexedValues.Count; innerCounter++)
                    innerList.Add(caseItem.IndexedValues[innerCounter]);
                if (!mainValues.ContainsKey(caseItem.Key))
                    mainValues.Add(caseItem.Key, innerList);
            }
        }

        /// <summary>
        /// Replaces mainCB's items with the values stored under its Name. They are added in list
        /// order rather than rank order, and any duplicates are kept.
        /// </summary>
        public static void FillIndependentComboBox(ComboBox mainCB, SortedList mainValues)
        {
            mainCB.Items.Clear();
            IDictionaryEnumerator outIter = mainValues.GetEnumerator();
            outIter.Reset();
            while (outIter.MoveNext())
            {
                ArrayList innerValues = (ArrayList)outIter.Value;
                if (mainCB.Name == (string)outIter.Key)
                {
                    for (int inIter = 0; inIter < innerValues.Count; inIter++)
                        mainCB.Items.Add(((IndexedValue)innerValues[inIter]).value);
                }
            }
        }

        /// <summary>
        /// Records mainCB.Text as the most recently used value for that box. Empty text records
        /// nothing.
        /// </summary>
        public static void FillIndependentHistory(ComboBox mainCB, SortedList mainValues)
        {
            if (mainCB.Text == "")
                return;
            ArrayList innerValues = (ArrayList)mainValues[mainCB.Name];
            int iter;
            IndexedValue indexedValue;
            // For text already offered, each stored entry with that value is re-ranked to max+1
            // and the gap at its old rank is closed. Example: values A,B,C ranked 0,1,2; reusing A
            // sets it to 3, and renumbering from 0 gives B 0, C 1, A 2.
            if (mainCB.Items.Contains(mainCB.Text))
            {
                for (iter = 0; iter < innerValues.Count; iter++)
                {
                    indexedValue = (IndexedValue)innerValues[iter];
                    if (indexedValue.value.Equals(mainCB.Text))
                    {
                        int savedIndex = Convert.ToInt32(indexedValue.index);
                        int myIndex = (GetMaxIndependentIndex(innerValues) + 1);
                        indexedValue.index = myIndex.ToString();
                        IndependentRenumbering(innerValues, savedIndex);
                    }
                }
            }
            else
            {
                // The first value for this box starts a new list at rank 0, registered under the
                // box name.
                if (innerValues == null)
                {
                    innerValues = new ArrayList();
                    indexedValue = new IndexedValue();
                    indexedValue.index = "0";
                    indexedValue.value = mainCB.Text;
                    innerValues.Add(indexedValue);
                    mainValues.Add(mainCB.Name, innerValues);
                }
                else
                {
                    // A new value is appended with rank max+1 and trimmed back if the list is now
                    // over the limit.
                    IndexedValue newIndexedValue = new IndexedValue();
                    newIndexedValue.index = Convert.ToString(GetMaxIndependentIndex(innerValues) + 1);
                    newIndexedValue.value = mainCB.Text;
                    innerValues.Add(newIndexedValue);
                    if (innerValues.Count > maxHistoryElements)
                    {
                        TrimIndependentHistory(innerValues);
                        // Once the rank-0 entry is gone, renumbering from 0 shifts every remaining
                        // rank down one, for example 1..15 to 0..14.
                        IndependentRenumbering(innerValues, 0);
                    }
                    mainValues[mainCB.Name] = innerValues;
                }
            }
        }
    }
}
