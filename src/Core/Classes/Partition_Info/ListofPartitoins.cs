/*
 * Holds PartitionInfo entries behind a plain property; the list is null until assigned.
 */
using System.Collections.Generic;

namespace DroidManager.Core.Classes.Partition_Info
{
    public class ListofPartitoins
    {
        private List<PartitionInfo> myVar;

        public List<PartitionInfo> PartitionList
        {
            get { return myVar; }
            set { myVar = value; }
        }
    }
}
