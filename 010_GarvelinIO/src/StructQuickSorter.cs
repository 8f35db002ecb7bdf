using System;
using System.IO;
using System.Runtime.InteropServices;
using Garvelin.Common;

namespace Garvelin.IO
{
    internal static class StructQuickSorter
    {
        public static void Sort<T>(FileStream fileToSort, Comparison<T> comparer) where T : struct
        {
            long dataLength = fileToSort.Length;

            int entrySize = Marshal.SizeOf(typeof(T));
            long itemsCount = dataLength/entrySize;

            // Basic position.
            fileToSort.Seek(0, SeekOrigin.Begin);

            // Up to 16384 items are sorted in memory; larger data is partitioned through temporary
            // files.
            if( itemsCount <= 16384) // heuristically checked
            {
                if(itemsCount == 0)
                {
                    return;
                }

                // Just sort bytes via memory.
                byte[] bytes = StreamHelper.ReadAllBytes(fileToSort);
                var readStructs = ValueTypeHelper.BufferToStructArray<T>(bytes, 0);
                Array.Sort(readStructs, comparer);

                fileToSort.Seek(0, SeekOrigin.Begin);
                StreamHelper.WriteBytes(fileToSort, ValueTypeHelper.StructArrayToBuffer(readStructs));
            }
            else
            {
                // Offset of the middle item, e.g. 40000 items of 8 bytes gives byte 160000.
                long pivotPosition = (itemsCount/2)*entrySize;

                fileToSort.Seek(pivotPosition, SeekOrigin.Begin);

                T pivot =
                    ValueTypeHelper.BufferToStruct<T>(StreamHelper.ReadBytes(fileToSort, entrySize), 0);

                using (var higherItems = File.Create(FileHelper.GetTempFileName(), 4096, FileOptions.DeleteOnClose))
                using (var lowerItems = File.Create(FileHelper.GetTempFileName(), 4096, FileOptions.DeleteOnClose))
                {
                    fileToSort.Seek(0, SeekOrigin.Begin);
                    bool equalToLower = false;

                    // Compare all items (but take pivot bounds).
                    while (fileToSort.Position != dataLength)
                    {
                        // Take value from every iteration.
                        var currentValue =
                            ValueTypeHelper.BufferToStruct<T>(
                                StreamHelper.ReadBytes(fileToSort, entrySize), 0);

                        // Exclude pivot item.
                        if (fileToSort.Position != pivotPosition + entrySize)
                        {
                            // If value is below pivot - push into lowerItems, above - into higherItems;
                            // values equal to the pivot alternate between both.
                            int comparison = comparer(currentValue, pivot);
                            if (comparison == 0)
                            {
                                equalToLower = !equalToLower;
                            }
                            StreamHelper.WriteBytes(comparison < 0 || (comparison == 0 && equalToLower) ? lowerItems : higherItems,
                                ValueTypeHelper.StructToBuffer(currentValue));
                        }
                    }

                    // Each part is sorted recursively, falling back to the in-memory sort once
                    // small enough.
                    Sort(lowerItems, comparer);
                    Sort(higherItems, comparer);

                    // Push sorted items into original fileToSort.
                    fileToSort.Seek(0, SeekOrigin.Begin);

                    // Result order: lower items, pivot, then higher items; items equal to the pivot
                    // may be in either part.
                    StreamHelper.Copy(lowerItems, 0, lowerItems.Length, fileToSort);
                    StreamHelper.WriteBytes(fileToSort, ValueTypeHelper.StructToBuffer(pivot));
                    StreamHelper.Copy(higherItems, 0, higherItems.Length, fileToSort);
                }
            }
        }
    }
}
