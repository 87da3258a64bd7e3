namespace DroidManager.Core.Classes.Partition_Info
{
   /// <summary>
   /// One partition's usage row; all values are kept as the raw text given.
   /// </summary>
   public  class PartitionInfo
    {
       public string fileSystem { get; set; } //The file system of the partition
       public string size { get; set; } //Total Size of the partition
       public string used { get; set; } //Used Size of the partition
       /// <summary>
       /// Read by ValueToColor, whose length checks assume digits followed by one character, as in
       /// "82%".
       /// </summary>
       public string percentage { get; set; } //The Percentage of the Used size to the TOtal size
       public string mountPoint { get; set; } //The mount point of the partition
       public string free { get; set; } //Free size of the partition
    }
}
