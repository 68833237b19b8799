/*
 * Wraps a list of strings that grows through Add and is read back by position; GetWord throws for
 * an index outside zero to Count() minus one.
 */
using System.Collections.Generic;

namespace Brarano.Common.BadWords
{
    class WordGroup
    {
        private List<string> groupList;

        public WordGroup()
        {
            this.groupList = new List<string>();
        }

        public void Add(string word)
        {
            this.groupList.Add(word);
        }

        public int Count()
        {
           return this.groupList.Count;
        }

        public string GetWord(int index)
        {
            return this.groupList[index];
        }
    }
}
