/*
 * Groups three storage areas, memory, card and external card, each described by the same
 * IStorageSpaceInfo, read through IMobileReadSync, with MountedChanged for mount changes.
 */
using System;

namespace ZALRELIN.Device
{
    public interface IStorageSpaceInfos : IMobileReadSync
    {
        IStorageSpaceInfo Memory { get; }

        IStorageSpaceInfo Card { get; }

        IStorageSpaceInfo ExternalCard { get; }

        event EventHandler MountedChanged;
    }

    public interface IStorageSpaceInfo
    {
        string Name { get; }

        long Total { get; }

        long Available { get; }

        long Used { get; }

        StoreMedium StoreMedium { get; }

        string RootPath { get; }

        StorageMountState MountState { get; }

        bool CanWrite { get; }
    }
}
