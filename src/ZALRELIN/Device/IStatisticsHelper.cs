/*
 * Statistics records: IStatItem gives a count, size and dirty flag, IStatItemEx adds two SD sizes,
 * IStatItem2 adds a name and MobileDataType, and IStatItems holds IStatItem2 records.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Tasks;

namespace ZALRELIN.Device
{
    public interface IStatItem
    {
        int Count { get; }

        long Size { get; }

        bool IsDirtied { get; }
    }

    public interface IStatItemEx : IStatItem
    {
        long SDSize { get; }

        long SDExtSize { get; }
    }

    public interface IStatItem2 : IStatItem
    {
        string Name { get; }

        MobileDataType Type { get; }
    }

    public interface IStatItems : System.Collections.ICollection, System.Collections.IEnumerable, System.Collections.Generic.IEnumerable<IStatItem2>
    {
        /// <summary>
        /// Find returns the record for a type; Contains only tests for one.
        /// </summary>
        IStatItem2 Find(MobileDataType type);

        bool Contains(MobileDataType type);
    }
}
