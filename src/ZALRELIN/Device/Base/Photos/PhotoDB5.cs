/*
 * Reads a photo library SQLite database and turns its asset, album, person and memory rows into
 * the folder, favorite-folder and photo records used elsewhere. The constructor stores the path
 * and version and builds the version-dependent SQL text once. Each getter then picks a query by
 * the version's major number, maps the rows into a nested info class and copies them into records
 * through that class's Fill method. Album-to-photo queries name their relation tables from entity
 * numbers in Z_PRIMARYKEY, so InitPrimaryKeys must run before those templates are formatted.
 * Special albums such as favorites, selfies or bursts come from aggregate queries that return
 * fixed ids and uids.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data.SQLite;
using System.Data;
using System.Drawing;
using ZALRELIN.Common;
using WUL.Localization;
using ZALRELIN.Conversion;


namespace ZALRELIN.Device.Base.Photos
{
    /// <summary>
    /// Class provides access to the Photos.sqlite database.
    /// It uses the Z_PRIMARYKEY table to get id's of tables that contain information about albums and photos
    /// </summary>
    class PhotoDB5 : IPhotoDB, IDisposable
    {
        /// <summary>
        /// Values 0, 1 and 2 as read from the ZKIND column into PhotoInfo.kind. PhotoInfo.Fill
        /// turns them into a media type, and the video queries filter on ZKIND = 1, the Video
        /// value.
        /// </summary>
        enum AssetKind : int
        {
            Photo,
            Video,
            Audio
        }

        /// <summary>
        /// Values of the ZSAVEDASSETTYPE column. Members after an explicit value count up from it,
        /// so Camera is 3, ShareStream 4, Import 5 and iCloudCamera 6. The camera-roll queries
        /// accept 0, 1, 3, 5 and 6; 1 has no member here, so it falls to the default branch of the
        /// Fill switches.
        /// </summary>
        enum AssetType
        {
            None,
            MyStream = 2,
            Camera,
            ShareStream,
            Import,
            iCloudCamera,
            PhotoLib = 256,

        }

        /// <summary>
        /// Matched against the ZKIND column of album rows and against the fixed negative kind that
        /// some aggregate queries select, such as -6 for the trash row or -22 for activity rows.
        /// Several negative members share their number with a Kindsubtype member (People is -12 in
        /// both, DepthEffect -14, Animated -15), so the same fixed ids appear whether a row is
        /// classified by kind or by subtype.
        /// </summary>
        public enum AlbumKind
        {
            None,
            User = 2,
            Face = 15,
            Camera = 1000,
            VirtualCamera = 3999,
            Generic = 1550,
            Event = 1551,
            MyStream = 1500,
            SharedStream = 1505,
            PhotoLib = 1552,
            LastImport = 1603,
            RecentlyDeleted = -6,
            People = -12,
            DepthEffect = -14,
            Animated = -15,
            Hidden = -16,
            Memories = -17,
            ProResAlbums = -18,
            RecentlySaved = -19,
            RecentlyViewed = -20,
            RecentlyEdited = -21,

            Activicty = -22,
        }

        /// <summary>
        /// Positive values match the ZKINDSUBTYPE column of assets, and QueryPhotos passes 1, 2,
        /// 10, 101 and 102 literally for panoramas, live photos, screenshots, slow motion and
        /// time-lapse. Negative values never come from that column. The aggregate album queries
        /// produce them through a fixed "as subtype" column, e.g. -5 from the selfies query, and
        /// Fill(IOSFavoriteFolderRecord) picks its branch from them.
        /// </summary>
        enum Kindsubtype
        {
            None = 0,

            Selfies = -5,
            Panoramas = 1,
            Videos = -1,
            LivePhotos = 2,
            SloMo = 101,
            TimeLapse = 102,
            Bursts = -7,

            Screenshots = 10,
            AllImport = -8,
            LastImport = -9,
            Favorites = -10,
            Places = -11,
            People = -12,
            DepthEffect = -14,

            Animated = -15,
            Memories = -16,
            RAW = -17,
            ProRes = -18,
            RecentlySaved = -19,
            RecentlyViewed = -20,
            RecentlyEdited = -21,
            Activicty = -22,
        }

        /// <summary>
        /// Single-column row from selectCameraVirtualAlbumType; QueryCameraVirtualAlbums runs one
        /// count query for each distinct value.
        /// </summary>
        class CameraType
        {
            [System.Reflection.Obfuscation]
            public int cameratype;
        }

        class PeopleID
        {
            [System.Reflection.Obfuscation]
            public int pid;
        }

        /// <summary>
        /// One distinct burst identifier; QueryCameraBursts runs one photo query per value.
        /// </summary>
        class CameraBurstsUUID
        {
            [System.Reflection.Obfuscation]
            public string burstsuuid;
        }

        /// <summary>
        /// One row of Z_PRIMARYKEY, with Z_ENT, Z_NAME, Z_SUPER and Z_MAX aliased to these field
        /// names. InitPrimaryKeys looks rows up by name and keeps the super or id numbers that
        /// later build relation-table names.
        /// </summary>
        class PrimaryKey
        {
            [System.Reflection.Obfuscation]
            public int id;
            [System.Reflection.Obfuscation]
            public string name;
            [System.Reflection.Obfuscation]
            public int super;
            [System.Reflection.Obfuscation]
            public int max;
        }


        /// <summary>
        /// One row of selectMemoryAlbums. Only the fields copied by Fill reach an album; the dates,
        /// score and blob columns stay on this object.
        /// </summary>
        class AlbumMemoryInfo
        {
            [System.Reflection.Obfuscation]
            public int id;
            [System.Reflection.Obfuscation]
            public int category;
            [System.Reflection.Obfuscation]            
            public int icloudstate;
            [System.Reflection.Obfuscation]
            public int keyphoto;
            [System.Reflection.Obfuscation]
            public object keyphotouid;


            [System.Reflection.Obfuscation]
            public string uid;
            [System.Reflection.Obfuscation]
            public DateTime createTime;
            [System.Reflection.Obfuscation]
            public DateTime lastMoviePlayTime;
            [System.Reflection.Obfuscation]
            public DateTime lastViewTime;

            [System.Reflection.Obfuscation]
            public double score;
            [System.Reflection.Obfuscation]
            public string subtitle;
            [System.Reflection.Obfuscation]
            public string title;

            [System.Reflection.Obfuscation]
            public byte[] movieassets;
            [System.Reflection.Obfuscation]
            public byte[] moviedata;
            [System.Reflection.Obfuscation]
            public byte[] photodata;


            [System.Reflection.Obfuscation]
            public Kindsubtype subtype;

            /// <summary>
            /// Copies the shared fields into an AlbumInfo and forces its kind to Memories (-17) for
            /// every row. The subtype comes from the query's fixed -16 column, which is
            /// Kindsubtype.Memories. Neither value has a case in Fill(IOSFavoriteFolderRecord), so
            /// such an album ends in its innermost default branch.
            /// </summary>
            public void Fill(AlbumInfo album)
            {
                album.icloudstate = icloudstate;
                album.kind = PhotoDB5.AlbumKind.Memories;
                album.uid = uid;
                album.title = title;
                album.subtitle = subtitle;
                album.keyphoto = keyphoto;
                album.keyphotouid = keyphotouid; 
                album.id = id;
                album.subtype = subtype;
            }
        }

        /// <summary>
        /// Common shape for real album rows and synthetic album rows. Every album query aliases id,
        /// uid, photocount, title, keyphoto and keyphotouid, but each supplies only one of kind or
        /// subtype, so the other keeps its zero value, None. Fill(IOSFavoriteFolderRecord) depends
        /// on this: a row with kind None reaches the default branch and is then sorted by subtype.
        /// </summary>
        class AlbumInfo
        {
            [System.Reflection.Obfuscation]
            public int id;
            /// <summary>
            /// Held as object because the column can arrive as text or as a blob; GetPhoto binds a
            /// byte array instead of a string below version 8. ValueToGuidString turns either form,
            /// or a Guid, into the same uuid text.
            /// </summary>
            [System.Reflection.Obfuscation]
            public object uid;
            [System.Reflection.Obfuscation]
            public AlbumKind kind;
            [System.Reflection.Obfuscation]
            public Kindsubtype subtype;
            [System.Reflection.Obfuscation]
            public string title;

            /// <summary>
            /// Comes from ZCACHEDCOUNT on album rows or from a count(...) on synthetic rows. The
            /// list builders test it against zero to drop empty albums.
            /// </summary>
            [System.Reflection.Obfuscation]
            public int photocount;
            [System.Reflection.Obfuscation]
            public int keyphoto;
            [System.Reflection.Obfuscation]
            public object keyphotouid;
            /// <summary>
            /// ZCLOUDLOCALSTATE from the version 8 and later album queries. Fill uses zero versus
            /// non-zero to choose the camera folder title.
            /// </summary>
            [System.Reflection.Obfuscation]
            public int icloudstate;
            [System.Reflection.Obfuscation]
            public string subtitle;

            /// <summary>
            /// Maps one album row onto a folder record for GetAlbums. Only Real records survive the
            /// filter in GetAlbums, so the User, Face, Event, Generic, LastImport, recent, activity
            /// and default branches, which set Virtual, never reach its result. The synthetic kinds
            /// get a new random uid on each call, so their uid differs between two calls for the
            /// same album. Their id is the fixed kind number, e.g. People gets -12.
            /// </summary>
            public void Fill(IOSPhotoFolderRecord record)
            {
                record.id = id;
                record.uid = PhotoDB5.ValueToGuidString(uid);
                record.title = title;
                record.keyPhotoId = PhotoDB5.ValueToGuidString(keyphotouid);
                switch (kind)
                {
                    case PhotoDB5.AlbumKind.User:
                    case PhotoDB5.AlbumKind.Face:
                    case PhotoDB5.AlbumKind.Event:
                    case PhotoDB5.AlbumKind.Generic:
                        record.kind = MediaFolderKind.Album;
                        record.albumType = AlbumType.Virtual;
                        record.category = MediaFolderCategory.UnknownMediaFolder;
                        break;
                    case PhotoDB5.AlbumKind.MyStream:
                        record.kind = MediaFolderKind.Root;
                        record.category = MediaFolderCategory.MyStream;
                        record.albumType = AlbumType.Real;
                        record.title = ML.GetText("INF_PhotoStream", "My Photo Stream");
                        break;
                    case PhotoDB5.AlbumKind.SharedStream:
                        record.kind = MediaFolderKind.MediaAlbumFolder;
                        record.category = MediaFolderCategory.SharedStream;
                        record.albumType = AlbumType.Real;
                        break;
                    case PhotoDB5.AlbumKind.PhotoLib:
                        record.kind = MediaFolderKind.Root;
                        // The library folder gets id 0 here, whatever Z_PK the album row had, and
                        // GetAlbums keeps only the first such folder.
                        record.id = 0;
                        record.category = MediaFolderCategory.MyMedia;
                        record.albumType = AlbumType.Real;
                        record.title= ML.GetText("INF_PhotoLibrary", "Photo Libary");
                        break;
                    case PhotoDB5.AlbumKind.LastImport:
                        record.kind = MediaFolderKind.Root;
                        record.albumType = AlbumType.Virtual;
                        record.category = MediaFolderCategory.UnknownMediaFolder;
                        break;
                    case PhotoDB5.AlbumKind.VirtualCamera:
                        record.kind = MediaFolderKind.Root;
                        record.category = MediaFolderCategory.CameraRoll;
                        record.albumType = AlbumType.Real;
                        // icloudstate 0 keeps the Camera Roll text and any other value gives the
                        // All Photos text. Both branches pass the same text key and differ only in
                        // the fallback text.
                        if (icloudstate==0)
                            record.title = ML.GetText("INF_PhotoCameraRoll", "Camera Roll");
                        else
                            record.title = ML.GetText("INF_PhotoCameraRoll", "All Photos");
                        break;
                    case PhotoDB5.AlbumKind.Camera:
                        record.kind = MediaFolderKind.Root;
                        record.category = MediaFolderCategory.CameraRoll;
                        record.albumType = AlbumType.Real;
                        record.title = ML.GetText("INF_PhotoCameraRoll", "Camera Roll");
                        break;
                    case PhotoDB5.AlbumKind.People:
                        record.kind = MediaFolderKind.MediaAlbumFolder;
                        record.id = (int)PhotoDB5.AlbumKind.People;
                        record.uid = GuidHelper.ToUUIDString(Guid.NewGuid());
                        record.albumType = AlbumType.Real;
                        record.category = MediaFolderCategory.CameraRoll;
                        record.title = ML.GetText("INF_People", "People");
                        break;
                    case PhotoDB5.AlbumKind.RecentlyDeleted:
                        record.kind = MediaFolderKind.Root;
                        record.id = (int)PhotoDB5.AlbumKind.RecentlyDeleted;
                        record.uid = GuidHelper.ToUUIDString(Guid.NewGuid());
                        record.albumType = AlbumType.Real;
                        record.category = MediaFolderCategory.RecentlyDeleted;
                        record.title = ML.GetText("INF_RecentlyDeleted", "Recently Deleted");
                        break;
                    case PhotoDB5.AlbumKind.RecentlySaved:
                        record.kind = MediaFolderKind.Album;
                        record.id = (int)PhotoDB5.AlbumKind.RecentlySaved;
                        record.uid = GuidHelper.ToUUIDString(Guid.NewGuid());
                        record.albumType = AlbumType.Virtual;
                        record.category = MediaFolderCategory.RecentlySaved;
                        record.subClass = FavoriteSubClass.RecentlySaved;
                        record.title = ML.GetText("INF_RecentlySaved", "Recently Saved");
                        break;
                    case PhotoDB5.AlbumKind.RecentlyViewed:
                        record.kind = MediaFolderKind.Root;
                        record.id = (int)PhotoDB5.AlbumKind.RecentlyViewed;
                        record.uid = GuidHelper.ToUUIDString(Guid.NewGuid());
                        record.albumType = AlbumType.Virtual;
                        record.category = MediaFolderCategory.RecentlyViewed;
                        record.subClass = FavoriteSubClass.RecentlyViewed;
                        record.title = ML.GetText("INF_RecentlyViewed", "Recently Viewed");
                        break;
                    case PhotoDB5.AlbumKind.RecentlyEdited:
                        record.kind = MediaFolderKind.Root;
                        record.id = (int)PhotoDB5.AlbumKind.RecentlyEdited;
                        record.uid = GuidHelper.ToUUIDString(Guid.NewGuid());
                        record.albumType = AlbumType.Virtual;
                        record.category = MediaFolderCategory.RecentlyEdited;
                        record.subClass = FavoriteSubClass.RecentlyEdited;
                        record.title = ML.GetText("INF_RecentlyEdited", "Recently Edited");
                        break;
                    case PhotoDB5.AlbumKind.Activicty:
                        record.kind = MediaFolderKind.Root;
                        record.id = (int)PhotoDB5.AlbumKind.Activicty;
                        record.uid = GuidHelper.ToUUIDString(Guid.NewGuid());
                        record.albumType = AlbumType.Virtual;
                        record.category = MediaFolderCategory.Activity;
                        record.subClass = (FavoriteSubClass)PhotoDB5.AlbumKind.Activicty;
                        // selectActivityAlbum builds the title by concatenation. In SQLite a null
                        // owner name or title makes the whole expression null, so this fallback
                        // covers rows with a missing part.
                        if (string.IsNullOrEmpty(record.title))
                            record.title = ML.GetText("INF_Activicty", "Activicty");
                        break;
                    default:
                        record.kind = MediaFolderKind.MediaAlbumFolder;
                        record.albumType = AlbumType.Virtual;
                        record.category = MediaFolderCategory.UnknownMediaFolder;
                        break;
                }
            }

            /// <summary>
            /// Maps an album row onto a favorite-folder record. User, Face, Event and Generic
            /// albums become virtual albums, while synthetic rows, whose kind is None, fall into
            /// the default branch and are classified by subtype. Example: the favorites count row
            /// has kind 0 and subtype -10, so it takes the Favorites case and gets id -10 and a
            /// fixed uid. Any subtype without a case gets AlbumType.Real, which GetFolderRecords
            /// drops because it keeps only virtual records.
            /// </summary>
            public void Fill(IOSFavoriteFolderRecord record)
            {
                record.id = id;
                record.uid = PhotoDB5.ValueToGuidString(uid);
                record.title = title;
                record.keyPhotoId = PhotoDB5.ValueToGuidString(keyphotouid);
                switch (kind)
                {
                    case PhotoDB5.AlbumKind.User:
                        record.kind = MediaFolderKind.Album;
                        record.category = MediaFolderCategory.CameraRoll;
                        record.subClass = FavoriteSubClass.UserAlbum;
                        record.albumType = AlbumType.Virtual;
                        break;
                    case PhotoDB5.AlbumKind.Face:
                        record.kind = MediaFolderKind.Album;
                        record.category = MediaFolderCategory.MyMedia;
                        record.subClass = FavoriteSubClass.FaceAlbum;
                        record.albumType = AlbumType.Virtual;
                        break;
                    case PhotoDB5.AlbumKind.Event:
                        record.kind = MediaFolderKind.Album;
                        record.category = MediaFolderCategory.MyMedia;
                        record.subClass = FavoriteSubClass.Event;
                        record.albumType = AlbumType.Virtual;
                        break;
                    case PhotoDB5.AlbumKind.Generic:
                        record.kind = MediaFolderKind.Album;
                        record.category = MediaFolderCategory.MyMedia;
                        record.subClass = FavoriteSubClass.GenericAlbum;
                        record.albumType = AlbumType.Virtual;
                        break;
                    case PhotoDB5.AlbumKind.RecentlySaved:
                        record.kind = MediaFolderKind.Album;
                        record.id = (int)PhotoDB5.AlbumKind.RecentlySaved;
                        record.uid = GuidHelper.ToUUIDString(Guid.NewGuid());
                        record.albumType = AlbumType.Virtual;
                        record.category = MediaFolderCategory.RecentlySaved;
                        record.subClass = FavoriteSubClass.RecentlySaved;
                        record.title = ML.GetText("INF_RecentlySaved", "Recently Saved");
                        break;
                    case PhotoDB5.AlbumKind.RecentlyViewed:
                        record.kind = MediaFolderKind.Root;
                        record.id = (int)PhotoDB5.AlbumKind.RecentlyViewed;
                        record.uid = GuidHelper.ToUUIDString(Guid.NewGuid());
                        record.albumType = AlbumType.Virtual;
                        record.category = MediaFolderCategory.RecentlyViewed;
                        record.subClass = FavoriteSubClass.RecentlyViewed;
                        record.title = ML.GetText("INF_RecentlyViewed", "Recently Viewed");
                        break;
                    case PhotoDB5.AlbumKind.RecentlyEdited:
                        record.kind = MediaFolderKind.Root;
                        record.id = (int)PhotoDB5.AlbumKind.RecentlyEdited;
                        record.uid = GuidHelper.ToUUIDString(Guid.NewGuid());
                        record.albumType = AlbumType.Virtual;
                        record.category = MediaFolderCategory.RecentlyEdited;
                        record.subClass = FavoriteSubClass.RecentlyEdited;
                        record.title = ML.GetText("INF_RecentlyEdited", "Recently Edited");
                        break;
                    case PhotoDB5.AlbumKind.Activicty:
                        record.kind = MediaFolderKind.Root;
                        record.id = (int)PhotoDB5.AlbumKind.Activicty;
                        record.uid = GuidHelper.ToUUIDString(Guid.NewGuid());
                        record.albumType = AlbumType.Virtual;
                        record.category = MediaFolderCategory.Activity;
                        record.subClass = (FavoriteSubClass)PhotoDB5.AlbumKind.Activicty;
                        if(string.IsNullOrEmpty(record.title))
                            record.title = ML.GetText("INF_Activicty", "Activicty");
                        break;
                    case PhotoDB5.AlbumKind.LastImport:
                        record.kind = MediaFolderKind.Root;
                        // Fixed uid, unlike the random ones elsewhere, so the last-import folder
                        // keeps the same uid across calls.
                        record.uid = "53CA8F81-666D-40D5-B492-4BA1F6B8F341";
                        record.subClass = FavoriteSubClass.LastImport;
                        record.albumType = AlbumType.Virtual;
                        record.category = MediaFolderCategory.CameraRoll;
                        record.title = ML.GetText("INF_LastImport", "LastImport");
                        break;

                    default:
                        // Reached for kind None and for kinds without their own case. An example
                        // is a Camera (1000) row from QueryAlbums, which selects no subtype
                        // column, carries subtype 0 and so lands in the inner default.
                        switch (subtype)
                        {
                            case PhotoDB5.Kindsubtype.SloMo:
                                record.kind = MediaFolderKind.VirtualAlbum;
                                record.id = -3;
                                record.uid = "B9F97794-70FC-4C86-A0EA-355C7A7AFD4B";
                                record.subClass = FavoriteSubClass.SloMo;
                                record.albumType = AlbumType.Virtual;
                                record.category = MediaFolderCategory.CameraRoll;
                                record.title = ML.GetText("INF_SloMo", "Slo-mo");
                                break;
                            case PhotoDB5.Kindsubtype.TimeLapse:
                                record.kind = MediaFolderKind.VirtualAlbum;
                                record.id = -4;
                                record.uid = "840F7216-F10E-4D47-9935-10AF08046573";
                                record.subClass = FavoriteSubClass.TimeLapse;
                                record.albumType = AlbumType.Virtual;
                                record.category = MediaFolderCategory.CameraRoll;
                                record.title = ML.GetText("INF_TimeLapse", "Time-lapse");
                                break;
                            case PhotoDB5.Kindsubtype.DepthEffect:
                                record.kind = MediaFolderKind.VirtualAlbum;
                                record.id = (int)Kindsubtype.DepthEffect;
                                record.uid = "695E1439-3C26-4d54-9AB3-488B86FED069";
                                record.subClass = FavoriteSubClass.DepthEffect;
                                record.albumType = AlbumType.Virtual;
                                record.category = MediaFolderCategory.CameraRoll;
                                record.title = ML.GetText("INF_DepthEffect", "DepthEffect");
                                break;
                            // id and uid were already copied from the person row (Z_PK and
                            // ZPERSONUUID) at the top, so they stay per person. An empty name is
                            // left for GetFolderRecords to number as People1, People2 and so on.
                            case PhotoDB5.Kindsubtype.People:
                                record.kind = MediaFolderKind.VirtualAlbum;
                                record.subClass = FavoriteSubClass.People;
                                record.albumType = AlbumType.Virtual;
                                record.category = MediaFolderCategory.CameraRoll;
                                if (!string.IsNullOrEmpty(title))
                                    record.title = title;
                                break;
                            case PhotoDB5.Kindsubtype.Places:
                                record.kind = MediaFolderKind.VirtualAlbum;
                                record.id = (int)Kindsubtype.Places;
                                record.uid = "13A4349C-0597-416c-8A82-043D83AB3A54";
                                record.subClass = FavoriteSubClass.Places;
                                record.albumType = AlbumType.Virtual;
                                record.category = MediaFolderCategory.CameraRoll;
                                record.title = ML.GetText("INF_Places", "Places");
                                break;
                            case PhotoDB5.Kindsubtype.Favorites:
                                record.kind = MediaFolderKind.VirtualAlbum;
                                record.id = (int)Kindsubtype.Favorites;
                                record.uid = "F1792C63-3E10-44AB-8072-1387CD383467";
                                record.subClass = FavoriteSubClass.Favorites;
                                record.albumType = AlbumType.Virtual;
                                record.category = MediaFolderCategory.CameraRoll;
                                record.title = ML.GetText("INF_Favorites", "Favorites");
                                break;
                            case PhotoDB5.Kindsubtype.Selfies:
                                record.kind = MediaFolderKind.VirtualAlbum;
                                record.id = (int)Kindsubtype.Selfies;
                                record.uid = "97693223-2B08-4A95-B09F-8BDEFE113C07";
                                record.subClass = FavoriteSubClass.Selfies;
                                record.albumType = AlbumType.Virtual;
                                record.category = MediaFolderCategory.CameraRoll;
                                record.title = ML.GetText("INF_Selfies", "Selfies");
                                break;
                            case PhotoDB5.Kindsubtype.Panoramas:
                                record.kind = MediaFolderKind.VirtualAlbum;
                                record.id = -1;
                                record.uid = "428B64AA-0D5A-4AA8-969B-A3F02DE1E0D6";
                                record.subClass = FavoriteSubClass.Panoramas;
                                record.albumType = AlbumType.Virtual;
                                record.category = MediaFolderCategory.CameraRoll;
                                record.title = ML.GetText("INF_Panoramas", "Panoramas");
                                break;
                            case PhotoDB5.Kindsubtype.Videos:
                                record.kind = MediaFolderKind.VirtualAlbum;
                                record.id = -7;
                                record.uid = "5E223119-2205-4EA4-A8DF-FDC4E330549D";
                                record.subClass = FavoriteSubClass.Videos;
                                record.albumType = AlbumType.Virtual;
                                record.category = MediaFolderCategory.CameraRoll;
                                record.title = ML.GetText("INF_Videos", "Videos");
                                break;
                            case PhotoDB5.Kindsubtype.Bursts:
                                record.kind = MediaFolderKind.VirtualAlbum;
                                record.id = -8;
                                record.uid = "C2E905F4-18F4-40C2-BC13-5300BD648807";
                                record.subClass = FavoriteSubClass.Bursts;
                                record.albumType = AlbumType.Virtual;
                                record.category = MediaFolderCategory.CameraRoll;
                                record.title = ML.GetText("INF_Bursts", "Bursts");
                                break;
                            case PhotoDB5.Kindsubtype.Screenshots:
                                record.kind = MediaFolderKind.VirtualAlbum;
                                record.id = -2;
                                record.uid = "72F0E12B-03EA-411E-A47A-1DD6FF834A02";
                                record.subClass = FavoriteSubClass.Screenshots;
                                record.albumType = AlbumType.Virtual;
                                record.category = MediaFolderCategory.CameraRoll;
                                record.title = ML.GetText("INF_Screenshot", "Screenshots");

                                break;
                            case PhotoDB5.Kindsubtype.AllImport:
                                record.kind = MediaFolderKind.VirtualAlbum;
                                record.id = -9;
                                record.uid = "3F556EAE-B072-4055-B41E-BEDA118386C5";
                                record.subClass = FavoriteSubClass.AllImport;
                                record.albumType = AlbumType.Virtual;
                                record.category = MediaFolderCategory.CameraRoll;
                                record.title = ML.GetText("INF_AllImport", "AllImport");
                                break;
                            case PhotoDB5.Kindsubtype.LivePhotos:
                                record.kind = MediaFolderKind.VirtualAlbum;
                                record.id = (int)Kindsubtype.Places;
                                record.uid = "41FB45A6-8AFA-4538-A24B-CB6EDBFFC8DC";
                                record.subClass = FavoriteSubClass.LivePhotos;
                                record.albumType = AlbumType.Virtual;
                                record.category = MediaFolderCategory.CameraRoll;
                                record.title = ML.GetText("INF_LivePhotos", "LivePhotos");
                                break;
                            case PhotoDB5.Kindsubtype.Animated:
                                record.kind = MediaFolderKind.VirtualAlbum;
                                record.id = (int)Kindsubtype.Animated;
                                record.uid = "E451A714-8C6D-4906-B59A-13728F824A04";
                                record.subClass = FavoriteSubClass.Animated;
                                record.albumType = AlbumType.Virtual;
                                record.category = MediaFolderCategory.CameraRoll;
                                record.title = ML.GetText("INF_Animated", "Animated");
                                break;
                            // kind is not set here, so it keeps whatever the new record starts
                            // with, and the Real album type makes GetFolderRecords discard the
                            // record. A camera subtype row from QueryCameraVirtualAlbums whose
                            // value has no case above ends here.
                            default:
                                record.uid = GuidHelper.ToUUIDString(Guid.NewGuid());
                                record.albumType = AlbumType.Real;
                                record.category = MediaFolderCategory.UnknownMediaFolder;
                                record.subClass = FavoriteSubClass.None;
                                break;
                        }
                        break;
                }
            }

        }

        /// <summary>
        /// Minimal row for favorite-folder items. Only selectVirtualAlbumPhotosSql selects an
        /// [order] column; the other statements mapped into this class select the full photo column
        /// list.
        /// </summary>
        class FavoriteInfo
        {
            [System.Reflection.Obfuscation]
            public int id;
            [System.Reflection.Obfuscation]
            public object uid;
            [System.Reflection.Obfuscation]
            public int order;
            [System.Reflection.Obfuscation]
            public AssetType assetype;

            /// <summary>
            /// The item id is a new random uuid on every call, so it is not stable between reads;
            /// mediaId is the asset uid as uuid text. Category comes from the asset type: None,
            /// Camera and Import map to the camera roll, while 1, PhotoLib and any other unlisted
            /// value map to the library.
            /// </summary>
            public void Fill(IOSFavoriteItemRecord record)
            {
                record.id = GuidHelper.ToUUIDString(Guid.NewGuid());
                record.order = order;
                record.mediaId = PhotoDB5.ValueToGuidString(uid);
                switch (assetype)
                {
                    case AssetType.None:
                    case AssetType.Camera:
                    case AssetType.Import:
                        record.category = MediaFolderCategory.CameraRoll;
                        break;
                    case AssetType.MyStream:
                        record.category = MediaFolderCategory.MyStream;
                        break;
                    case AssetType.ShareStream:
                        record.category = MediaFolderCategory.SharedStream;
                        break;
                    case AssetType.iCloudCamera:
                        record.category = MediaFolderCategory.iCloudCameraRoll;
                        break;
                    case AssetType.PhotoLib:
                    default:
                        record.category = MediaFolderCategory.MyMedia;
                        break;
                }
            }
        }

        /// <summary>
        /// One asset row as selected by selectPhotoFieldsSql. Some columns are only selected from
        /// later versions: kindsubtype from 7, title, favorite and burst columns from 8, and
        /// isRecentlysaved, viewcount and viewTime from 18.
        /// </summary>
        class PhotoInfo
        {
            [System.Reflection.Obfuscation]
            public int id;
            [System.Reflection.Obfuscation]
            public object uid;
            [System.Reflection.Obfuscation]
            public string title;
            [System.Reflection.Obfuscation]
            public string filename;
            [System.Reflection.Obfuscation]
            public string directory;
            [System.Reflection.Obfuscation]
            public string uti;
            [System.Reflection.Obfuscation]
            public long filesize;
            [System.Reflection.Obfuscation]
            public AssetKind kind;
            /// <summary>
            /// Dates are cast to double in SQL and copied to the record unchanged, so they stay in
            /// the database's own time scale.
            /// </summary>
            [System.Reflection.Obfuscation]
            public double addeddbTime;
            [System.Reflection.Obfuscation]
            public double datecreated;
            [System.Reflection.Obfuscation]
            public double datemodified;
            [System.Reflection.Obfuscation]
            public AssetType assetype;
            [System.Reflection.Obfuscation]
            public int thumbnailIndex;
            /// <summary>
            /// ZLOCATIONDATA blob; Fill reads it only when it is exactly 16 bytes long.
            /// </summary>
            [System.Reflection.Obfuscation]
            public byte[] locationdata;
            [System.Reflection.Obfuscation]
            public int width;
            [System.Reflection.Obfuscation]
            public int height;
            [System.Reflection.Obfuscation]
            public int complete;
            [System.Reflection.Obfuscation]
            public double duration;
            [System.Reflection.Obfuscation]
            public string originalfilename;
            [System.Reflection.Obfuscation]
            public int isadjustments;
            [System.Reflection.Obfuscation]
            public Kindsubtype kindsubtype;
            [System.Reflection.Obfuscation]
            public int ZFAVORITE;
            [System.Reflection.Obfuscation]
            public string ZAVALANCHEUUID;
            [System.Reflection.Obfuscation]
            public int ZAVALANCHEPICKTYPE;
            [System.Reflection.Obfuscation]
            public int ZMOMENT;
            [System.Reflection.Obfuscation]
            public string master_fingerprint;
            [System.Reflection.Obfuscation]
            public string cloudGuid;
            [System.Reflection.Obfuscation]
            public bool isRecentlysaved = false;
            [System.Reflection.Obfuscation]
            public int viewcount = 0;
            [System.Reflection.Obfuscation]
            public DateTime viewTime = DateTime.MinValue;

            /// <summary>
            /// Copies one asset row into a photo record and derives the values the row does not
            /// hold directly. Example: directory "DCIM/100X" and filename "IMG_1.HEIC" give path
            /// "DCIM/100X/IMG_1.HEIC" and extension "HEIC". If record.title is still empty after
            /// syntitle is set, the title becomes "IMG_1". State flags are only ever added with |=,
            /// so bits already on the record are kept.
            /// </summary>
            public void Fill(IOSPhotoRecord record)
            {
                record.master_fingerprint = master_fingerprint;
                record.id = id;                
                record.uid = PhotoDB5.ValueToGuidString(uid);
                record.syntitle = title;
                record.filename = filename;
                record.originalfilename = originalfilename;
                if (string.IsNullOrEmpty(record.title))
                {
                    record.title = UnixPath.GetFileNameWithoutExtension(filename);
                }
                record.path = UnixPath.Combine(directory, filename);
                if (!string.IsNullOrEmpty(filename))
                    record.extension = UnixPath.GetExtensionWithoutDot(filename);
                record.mimetype = ZALRELIN.Common.MimeTypes.FromUTIType(uti);
                record.storeMedium = StoreMedium.MMA;
                // MMA is the default; an asset whose type is not PhotoLib and whose path does not
                // start with "DCIM" is switched to SMA. Example: a Camera asset under DCIM/100X
                // stays MMA, while a MyStream asset stored elsewhere becomes SMA. record.path must
                // be non-null here because StartsWith is called on it.
                if ((assetype != AssetType.PhotoLib) && !record.path.StartsWith("DCIM"))
                {
                    record.storeMedium = StoreMedium.SMA;
                }
                record.addeddbTime = addeddbTime;
                record.datecreated = datecreated;
                record.datemodified = datemodified;
                record.filesize = filesize;
                record.thumbnailindex = thumbnailIndex;
                record.resolution = new Size(width, height);
                record.duration = duration;

                // BitConverter reads two doubles in the machine's byte order: latitude from bytes
                // 0 to 7 and longitude from 8 to 15. Positive infinity in both marks no location
                // for any other length or a null blob.
                if (locationdata != null && locationdata.Length == 16)
                {
                    record.latitude = BitConverter.ToDouble(locationdata, 0);
                    record.longitude = BitConverter.ToDouble(locationdata, 8);
                }
                else
                {
                    record.latitude = Double.PositiveInfinity;
                    record.longitude = Double.PositiveInfinity;
                }

                switch (kind)
                {
                    // Only a JPG extension, compared without case, turns a video-kind row into a
                    // picture; every other extension gives a movie. Kind values outside 0 to 2
                    // leave mediaType as the record had it.
                    case AssetKind.Video://live photo ext jpg
                        if (string.Equals(record.extension, "JPG",StringComparison.OrdinalIgnoreCase))
                        {
                            record.mediaType = MediaType.picture;
                        }
                        else
                        {
                            record.mediaType = MediaType.movie;
                        }
                        break;
                    case AssetKind.Photo:
                        record.mediaType = MediaType.picture;
                        break;
                    case AssetKind.Audio:
                        record.mediaType = MediaType.music;
                        break;
                }


                // isadjustments is ZHASADJUSTMENTS below version 18 and ZADJUSTMENTSSTATE from 18;
                // any non-zero value counts as adjusted.
                if (isadjustments!=0)
                {
                    record.state |= IOSPhotoStates.Adjusted;
                }

                // Live photos get the companion movie path by swapping the extension, so
                // "DCIM/100X/IMG_1.HEIC" gives "DCIM/100X/IMG_1.MOV"; the name is derived the same
                // way.
                if (kindsubtype== Kindsubtype.LivePhotos)
                {
                    record.state |= IOSPhotoStates.LivePhoto;
                    record.LivePhotoPath = UnixPath.ChangeExtension(record.path, ".MOV");
                    record.LivePhotoName = UnixPath.ChangeExtension(record.filename, ".MOV");

                }

                // The HEIC flag is decided from the filename alone, as that is the only value
                // passed to HEIF.IsHEICFile.
                if (HEIF.IsHEICFile(filename))
                {
                    record.state |= IOSPhotoStates.Heic;
                }

                if (ZFAVORITE != 0)
                {
                    record.state |= IOSPhotoStates.Favorited;
                }

                // Any non-empty burst identifier is copied to burstuid; the handled flag is only
                // added when ZMOMENT is also non-zero.
                if (!string.IsNullOrEmpty(ZAVALANCHEUUID))
                {
                    if (ZMOMENT != 0)
                    {
                        record.state |= IOSPhotoStates.IsBurstHandled;
                    }

                    record.burstuid = ZAVALANCHEUUID;
                }
            }

            /// <summary>
            /// Same category mapping as FavoriteInfo.Fill, except that Import has no case here and
            /// so maps to the library through default; no order is set.
            /// </summary>
            public void Fill(IOSFavoriteItemRecord record)
            {
                record.id = GuidHelper.ToUUIDString(Guid.NewGuid());
                record.mediaId = PhotoDB5.ValueToGuidString(uid);
                switch (assetype)
                {
                    case AssetType.None:
                    case AssetType.Camera:
                        record.category = MediaFolderCategory.CameraRoll;
                        break;
                    case AssetType.MyStream:
                        record.category = MediaFolderCategory.MyStream;
                        break;
                    case AssetType.ShareStream:
                        record.category = MediaFolderCategory.SharedStream;
                        break;
                    case AssetType.iCloudCamera:
                        record.category = MediaFolderCategory.iCloudCameraRoll;
                        break;
                    case AssetType.PhotoLib:
                    default:
                        record.category = MediaFolderCategory.MyMedia;
                        break;
                }
            }
        }

        /// <summary>
        /// Declares a scalar SQL function named NSCoreDataTriggerUpdateAffectedObjectValue taking
        /// five arguments, under which System.Data.SQLite registers this class. Statements that
        /// call this name, including any stored in the database schema, can then run. Invoke
        /// ignores its arguments and always returns the text "Z_PK".
        /// </summary>
        [SQLiteFunction(Name = "NSCoreDataTriggerUpdateAffectedObjectValue", Arguments = 5, FuncType = FunctionType.Scalar)]
        class NSCoreDataTriggerUpdateAffectedObjectValue : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                return "Z_PK";
            }
        }

        /// <summary>
        /// The major number chooses every query variant; the thresholds checked are 7, 8, 9, 10,
        /// 11, 12, 14, 15, 17 and 18.
        /// </summary>
        private Version dbVersion;

        /// <summary>
        /// Shared by every query in the class. Dispose releases it, and GetCameraPhotos closes it
        /// after reading.
        /// </summary>
        private ZALRELIN.Common.Data.SqliteHelper connection;
        private string dbPath;
        /// <summary>
        /// Null until InitPrimaryKeys finds the database file; after the first load it is never
        /// refreshed.
        /// </summary>
        private List<PrimaryKey> primaryKeys;
        // Z_SUPER for Album primary key
        private int albumsuper;
        /// <summary>
        /// Entity number placed as {0} in the relation-table templates, while assetsuper fills {1}.
        /// Example: facealbumsuper 27 and assetsuper 3 turn Z_{0}ASSETS into Z_27ASSETS, with
        /// columns Z_27ALBUMS, Z_3ASSETS and Z_FOK_3ASSETS. Both stay 0 when no matching
        /// Z_PRIMARYKEY row exists.
        /// </summary>
        private int facealbumsuper;
        // Z_SUPER for Photo Asset primary key
        private int assetsuper;
        /// <summary>
        /// Id given to the Photo Library folder that GetAlbums creates when no library album row is
        /// found.
        /// </summary>
        private const int PHOTOLIB_ID = -1;

        /// <summary>
        /// Fixed uid for that synthesized library folder.
        /// </summary>
        private readonly string LIBALBUM_GUID = "00000000-0000-0000-0000-000000000064";

        /// <summary>
        /// Fixed uid for the camera roll folder that GetAlbums creates when no Camera or
        /// VirtualCamera album is found.
        /// </summary>
        private readonly string CameraAlbumGUID = "00000000-0000-0000-0000-000000000063";
        // Select primary keys
        private const string selectPrimaryKeySql =
                "select Z_ENT as id, Z_NAME as name, Z_MAX as max, Z_SUPER as super from Z_PRIMARYKEY";

        // select photos count
        private const string selectPhotoCountSql =
                "select count(*) as count from ZGENERICASSET";

        private const string selectAlbumFieldsSql =
        "select album.Z_PK as id, album.ZUUID as uid, album.ZKIND as kind, album.ZCACHEDCOUNT as photocount, album.ZTITLE as title, album.ZKEYASSET as keyphoto, asset.ZUUID as keyphotouid ";

        // select albums
        private const string selectAlbumsSql = "select album.Z_PK as id, album.ZUUID as uid, album.ZKIND as kind, album.ZCACHEDCOUNT as photocount, album.ZTITLE as title, album.ZKEYASSET as keyphoto, asset.ZUUID as keyphotouid  from ZGENERICALBUM as album left join ZGENERICASSET as asset on album.ZKEYASSET=asset.Z_PK ";

        /// <summary>
        /// From version 14, assets are counted and read from ZASSET; below that they come from
        /// ZGENERICASSET.
        /// </summary>
        private const string selectPhotoCountSqliOS14 = "select count(*) as count from ZASSET";


        /// <summary>
        /// FROM clause for version 14 and later. The left join keeps assets that have no attributes
        /// row, and their addasset columns then read as null.
        /// </summary>
        private const string selectPhotoFromSqliOS14 = " from ZASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET ";


        private const string DeleteZASSETiOS14 = "DELETE FROM ZASSET WHERE Z_PK = @photoId";

        private const string ClearZASSETiOS14 = "DELETE FROM ZASSET";

        private const string SelectPhotoIdiOS14 = "select Z_PK from ZASSET where ZUUID = @uid";

        // select albums
        private const string selectIOS8AlbumsSql = "select album.Z_PK as id, album.ZUUID as uid, album.ZKIND as kind, album.ZCACHEDCOUNT as photocount, album.ZTITLE as title, album.ZKEYASSET as keyphoto, asset.ZUUID as keyphotouid , album.ZCLOUDLOCALSTATE as icloudstate  from ZGENERICALBUM as album left join {0} as asset on album.ZKEYASSET=asset.Z_PK  where album.ZTRASHEDSTATE = 0 ";

        //select albums ios 18.0 cover 
        private const string selectIOS18AlbumsSql = "select album.Z_PK as id, album.ZUUID as uid, album.ZKIND as kind, album.ZCACHEDCOUNT as photocount, album.ZTITLE as title, album.ZCUSTOMKEYASSET as keyphoto, asset.ZUUID as keyphotouid , album.ZCLOUDLOCALSTATE as icloudstate  from ZGENERICALBUM as album left join {0} as asset on album.ZCUSTOMKEYASSET=asset.Z_PK  where album.ZTRASHEDSTATE = 0 ";

        /// <summary>
        /// FROM clause below version 14, with the same left join.
        /// </summary>
        private const string selectPhotoFromSql = " from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET ";

        // select selectPhotos
        private string selectPhotoFieldsSql;
        /// <summary>
        /// Field list plus FROM clause; most photo statements are this text with a WHERE clause
        /// that InitSqls appends.
        /// </summary>
        private string selectPhotosSql;

        private string selectAlbumPhotosSql;

        // select selectPhoto
        private string selectPhotoByZUUIDSql;

        /// <summary>
        /// Templates that keep {0} and {1} in the text; callers format them with facealbumsuper and
        /// assetsuper after InitPrimaryKeys.
        /// </summary>
        private string selectUserAlbumPhotosSql;
        private string selectiOS8UserAlbumPhotoSql;
        private string selectUserAlbumPhotosSqlIOS8;

        private string selectUserCameraPhotosSql_SE;
        private string selectUserCameraPhotosSqlIOS8_SE;

        // select PeopleAlbumById
        private const string selectPeopleAlbumId12 = "select ZPERSON as pid from ZFACECROP";

        /// <summary>
        /// Person ids below version 12, ordered by face count from largest to smallest, which sets
        /// the order of the People albums.
        /// </summary>
        private const string selectPeopleAlbumId = "select distinct(ZPERSON) as pid from ZDETECTEDFACE as face left join ZPERSON as people on face.[ZPERSON] = people.Z_PK  where ((people.ZASSOCIATEDFACEGROUP is null and people.ZFACECOUNT > 0)  or (face.ZFACEGROUPBEINGKEYFACE is null and people.Z_PK in (select Z_PK from ZPERSON where ZFACECOUNT > 0 and ZKEYFACE is not null)))  order by people.[ZFACECOUNT] DESC";

        /// <summary>
        /// Per-person album row for version 17 and later, where the face columns are ZPERSONFORFACE
        /// and ZASSETFORFACE. The condition on asset.ZTRASHEDSTATE discards rows whose face asset
        /// is missing or trashed. A person whose faces all sit on trashed assets therefore yields
        /// no row, and QueryPeopleAlbums leaves that person out.
        /// </summary>
        private const string selectPeopleAlbumiOS17 = "select people.Z_PK as id, people.[ZPERSONUUID] as uid, -12 as subtype,  people.ZFACECOUNT as photocount, people.ZFULLNAME as title, 0 as keyphoto, asset.[ZUUID] as keyphotouid  from ZPERSON as people left join ZDETECTEDFACE as face on people.[Z_PK] = face.ZPERSONFORFACE  left join {0} as asset on face.[ZASSETFORFACE] = asset.Z_PK  where asset.ZTRASHEDSTATE = 0 And people.Z_PK = @id";

        /// <summary>
        /// Same row for earlier versions, joining through ZDETECTEDFACE.ZPERSON and ZASSET.
        /// </summary>
        private const string selectPeopleAlbum = "select people.Z_PK as id, people.[ZPERSONUUID] as uid, -12 as subtype,  people.ZFACECOUNT as photocount, people.ZFULLNAME as title, 0 as keyphoto, asset.[ZUUID] as keyphotouid  from ZPERSON as people left join ZDETECTEDFACE as face on people.[Z_PK] = face.ZPERSON  left join {0} as asset on face.[ZASSET] = asset.Z_PK  where asset.ZTRASHEDSTATE = 0 And people.Z_PK = @id";

        //DepthEffect
        private const string selectDepthEffectAlbumiOS15 = "select -14 as id, '695E1439-3C26-4d54-9AB3-488B86FED069' as uid, -14 as subtype, count(*) as photocount, 'DepthEffect' as title, 0 as keyphoto, ZUUID as keyphotouid  from {0} as a, ZADDITIONALASSETATTRIBUTES as b where a.ZADDITIONALATTRIBUTES = b.Z_PK and a.ZTRASHEDSTATE = 0 and a.ZDEPTHTYPE = 1 ";

        /// <summary>
        /// Depth-effect count below version 15, matching a ZCUSTOMRENDEREDVALUE of 8 or 9.
        /// </summary>
        private const string selectDepthEffectAlbum = "select -14 as id, '695E1439-3C26-4d54-9AB3-488B86FED069' as uid, -14 as subtype, count(*) as photocount, 'DepthEffect' as title, 0 as keyphoto, ZUUID as keyphotouid  from {0} as a, ZADDITIONALASSETATTRIBUTES as b where a.ZADDITIONALATTRIBUTES = b.Z_PK and a.ZTRASHEDSTATE = 0 and (a.ZCUSTOMRENDEREDVALUE = 8 or a.ZCUSTOMRENDEREDVALUE = 9)";

        /// <summary>
        /// Places: untrashed assets whose location hash is set and non-zero. The row carries
        /// subtype -11, which Fill maps to the Places folder.
        /// </summary>
        private const string selectPlaceAlbum = "select -11 as id, 'D1E81625-C464-4558-AA79-7BE6EDE70590' as uid, -11 as subtype, count(*) as photocount, 'Places' as title, 0 as keyphoto, ZUUID as keyphotouid  from {0} as a, ZADDITIONALASSETATTRIBUTES as b where a.ZADDITIONALATTRIBUTES = b.Z_PK and a.ZTRASHEDSTATE = 0 and b.ZLOCATIONHASH != 0 and b.ZLOCATIONHASH is not null";
        /// <summary>
        /// Trash row with kind -6 (RecentlyDeleted) and the count of assets in trashed state 1;
        /// GetAlbums drops it when that count is 0.
        /// </summary>
        private const string selectRecentlyDeletedAlbum = "select -6 as id, '34626B4F-FE67-4249-B054-DD5C920EBA95' as uid, -6 as kind, count(*) as photocount, 'Recently Deleted' as title, -6 as keyphoto, ZUUID as keyphotouid  from {0} as a, ZADDITIONALASSETATTRIBUTES as b where a.ZADDITIONALATTRIBUTES = b.Z_PK and a.ZTRASHEDSTATE = 1 ";
        /// <summary>
        /// Hidden row with kind -16, counting hidden assets that are not in the trash.
        /// </summary>
        private const string selectHiddenAlbum = "select -16 as id, 'E0359E41-3DEC-4682-9D1C-EA778714B724' as uid, -16 as kind, count(*) as photocount, 'Hidden' as title, -16 as keyphoto, ZUUID as keyphotouid  from {0} as a, ZADDITIONALASSETATTRIBUTES as b where a.ZADDITIONALATTRIBUTES = b.Z_PK and a.ZHIDDEN = 1 and a.ZTRASHEDSTATE = 0 ";

        private const string selectCameraRAWAlbums = @"select -17 as id, '497C8523-05C5-4133-BBBB-BCF95509176C' as uid, -17 as subtype, count(DISTINCT ZUUID) as photocount, '' as title, 0 as keyphoto, ZUUID as keyphotouid 
                                              from {0} where ZTRASHEDSTATE = 0 and ZPACKEDBADGEATTRIBUTES = 6 order by  ZADDITIONALATTRIBUTES asc ";
        private const string selectCameraProResAlbums = @"select -18 as id, 'C278EB03-7495-4AA1-A3DC-10D685862E1C' as uid, -18 as subtype, count(DISTINCT ZUUID) as photocount, '' as title, 0 as keyphoto, ZUUID as keyphotouid 
                                              from {0} where ZTRASHEDSTATE = 0 and ZPACKEDBADGEATTRIBUTES = 6 order by  ZADDITIONALATTRIBUTES asc ";
        /// <summary>
        /// From version 18; reads ZASSET directly rather than through the {0} table placeholder.
        /// </summary>
        private const string selectRecentlySavedAlbum = "select -19 as id, '4514A93B-D2E6-A3A2-6385-A8D6D1B1C458' as uid, -19 as kind, count(Z_PK) as photocount, 'Recently Saved'  as title, -19 as keyphoto, ZUUID as keyphotouid from  ZASSET where ZISRECENTLYSAVED > 0 ";
        /// <summary>
        /// Counts attribute rows where both the view count and the pending view count are above
        /// zero; keyphotouid is an empty string.
        /// </summary>
        private const string selectRecentlyViewedAlbum = "select -20 as id, '353B5A9B-94E6-2BE7-D844-C527F47C6186' as uid, -20 as kind, count(Z_PK) as photocount, 'Recently Viewed' as title, -20 as keyphoto, ''    as keyphotouid from  ZADDITIONALASSETATTRIBUTES where ZVIEWCOUNT > 0 and ZPENDINGVIEWCOUNT > 0";
        private const string selectRecentlyEditedAlbum = "select -21 as id, '8B778DA5-14D1-DA0C-ED11-1F29943E378A' as uid, -21 as kind, count(Z_PK) as photocount, 'Recently Edited' as title, -21 as keyphoto, ZUUID as keyphotouid from  ZUNMANAGEDADJUSTMENT ";
        /// <summary>
        /// One row per album with cloud relationship state 1 and a known owner; the title is built
        /// by SQL string concatenation.
        /// </summary>
        private const string selectActivityAlbum = "select Z_PK as id, ZCLOUDGUID as uid, -22 as kind, 0 as photocount, (ZCLOUDOWNERFULLNAME || ' invited you to join ' || ZTITLE) as title, -22 as keyphoto, ZUUID as keyphotouid from ZGENERICALBUM where ZCLOUDRELATIONSHIPSTATE = 1 and ZCLOUDOWNERHASHEDPERSONID is not null  ";
        /// <summary>
        /// Albums with multiple contributors enabled in both flags, keeping ZKIND as their kind.
        /// </summary>
        private const string selectSharedAlbum = "select Z_PK as id, ZCLOUDGUID as uid, ZKIND as kind, 0 as photocount,  ZTITLE as title, -23 as keyphoto, ZUUID as keyphotouid from ZGENERICALBUM where ZCLOUDMULTIPLECONTRIBUTORSENABLED = 1 and ZCLOUDMULTIPLECONTRIBUTORSENABLEDLOCAL = 1";

        // select selectPhotos
        private string selectRecentlyDeletedPhotos;

        // select selectPhotos
        private string selectRecentlyEditedPhotos;

        // select selectPhotos
        private string selectRecentlySavedPhotos;

        // select selectPhotos
        private string selectRecentlyViewedPhotos;

        // select albums
        private const string selectSelfiesAlbum = "select -5 as id, '97693223-2B08-4A95-B09F-8BDEFE113C07' as uid, -5 as subtype, count(*) as photocount, 'Selfies' as title, -5 as keyphoto, ZUUID as keyphotouid  from {0}, ZADDITIONALASSETATTRIBUTES where {0}.ZADDITIONALATTRIBUTES = ZADDITIONALASSETATTRIBUTES.[Z_PK]  and ZTRASHEDSTATE = 0 and ZADDITIONALASSETATTRIBUTES.ZCAMERACAPTUREDEVICE = 1";

        // select albums
        private const string selectFavoritesAlbum = "select -10 as id, 'F1792C63-3E10-44AB-8072-1387CD383467' as uid, -10 as subtype, count(*) as photocount, 'Favorites' as title, 0 as keyphoto, ZUUID as keyphotouid  from {0} where ZTRASHEDSTATE = 0 and ZFAVORITE=1";

        // select kind subtype virtual albums
        private const string selectCameraVirtualAlbumType = "select DISTINCT ZKINDSUBTYPE as cameratype from {0} where ZKINDSUBTYPE != 0 and ZTRASHEDSTATE = 0 ";
        /// <summary>
        /// {0} is the asset table and {1} the subtype number, inserted with string formatting.
        /// Every row shares id 0 and the same uid, and Fill(IOSFavoriteFolderRecord) then replaces
        /// them per subtype.
        /// </summary>
        private const string selectCameraVirtualAlbums = "select 0 as id, '18B063AD-8852-46C3-AEC3-F591F3FDDC3D' as uid, ZKINDSUBTYPE as subtype, count(*) as photocount, '' as title, 0 as keyphoto, ZUUID as keyphotouid  from {0} where ZTRASHEDSTATE = 0 and ZKINDSUBTYPE = {1}";


        // select Videos virtual albums
        private const string selectCameraVideosAlbums = "select -7 as id, '5E223119-2205-4EA4-A8DF-FDC4E330549D' as uid, -1 as subtype, count(*) as photocount, '' as title, 0 as keyphoto, ZUUID as keyphotouid  from {0} as a, ZADDITIONALASSETATTRIBUTES as b where a.ZADDITIONALATTRIBUTES = b.Z_PK and a.ZTRASHEDSTATE = 0 and  ZKIND = 1";

        // select Bursts virtual albums
        private const string selectCameraBurstsAlbums = "select -8 as id, 'C2E905F4-18F4-40C2-BC13-5300BD648807' as uid, -7 as subtype, count(DISTINCT ZAVALANCHEUUID) as photocount, '' as title, 0 as keyphoto, ZUUID as keyphotouid  from {0} where ZTRASHEDSTATE = 0 and ZAVALANCHEUUID is not null order by  ZADDITIONALATTRIBUTES asc ";

        // select Burests DISTINCT AvalancheUUIDs
        private const string selectCameraBurstsUUID = "select DISTINCT ZAVALANCHEUUID as burstsuuid from {0} WHERE  ZTRASHEDSTATE = 0 and  ZAVALANCHEUUID is not null";


        // select all import virtual albums
        private const string selectCameraAllImportAlbums = "select -9 as id, '3F556EAE-B072-4055-B41E-BEDA118386C5' as uid, -8 as subtype, count(b.Z_PK) as photocount, '' as title, 0 as keyphoto, ZUUID as keyphotouid  from ZGENERICASSET as a, ZADDITIONALASSETATTRIBUTES as b where a.ZADDITIONALATTRIBUTES = b.Z_PK and b.ZIMPORTSESSIONID is not null";

        // select all import virtual albums
        private const string selectCameraAllImportAlbums_8 = "select -9 as id, '3F556EAE-B072-4055-B41E-BEDA118386C5' as uid, -8 as subtype, count(b.Z_PK) as photocount, '' as title, 0 as keyphoto, ZUUID as keyphotouid  from ZGENERICASSET as a, ZADDITIONALASSETATTRIBUTES as b where a.ZADDITIONALATTRIBUTES = b.Z_PK and a.ZTRASHEDSTATE = 0 and b.ZIMPORTSESSIONID is not null";
        /// <summary>
        /// Version 12 and later test the asset's ZIMPORTSESSION instead of the attributes'
        /// ZIMPORTSESSIONID.
        /// </summary>
        private const string selectCameraAllImportAlbums_12 = "select -9 as id, '3F556EAE-B072-4055-B41E-BEDA118386C5' as uid, -8 as subtype, count(b.Z_PK) as photocount, '' as title, 0 as keyphoto, ZUUID as keyphotouid  from {0} as a, ZADDITIONALASSETATTRIBUTES as b where a.ZADDITIONALATTRIBUTES = b.Z_PK and a.ZTRASHEDSTATE = 0 and a.ZIMPORTSESSION is not null";

        private const string selectCameraAlbumId = "select Z_PK from ZGENERICALBUM where ZKIND = 1000";

        //select Gif Animated  virtual albums
        private const string selectGifAnimatedAlbums="select -15 as id, 'E451A714-8C6D-4906-B59A-13728F824A04' as uid, -15 as subtype, count(*) as photocount, 'Animated' as title, 0 as keyphoto, ZUUID as keyphotouid  from {0} where ZTRASHEDSTATE = 0 and ZUNIFORMTYPEIDENTIFIER = 'com.compuserve.gif'";

        //select memories  virtual albums
        private const string selectMemoryAlbums = @"select a.Z_PK as id, a.ZCATEGORY as category,  a.ZCLOUDLOCALSTATE as isicloud,  a.ZKEYASSET as keyphoto, 
                                            DATETIME(a.ZCREATIONDATE + 978307200, 'unixepoch', 'localtime') as createTime,
                                            DATETIME(a.ZLASTMOVIEPLAYEDDATE + 978307200, 'unixepoch', 'localtime') as lastMoviePlayTime,
                                            DATETIME(a.ZLASTVIEWEDDATE + 978307200, 'unixepoch', 'localtime') as lastViewTime,
                                            a.ZSCORE as score, a.ZSUBTITLE as subtitle, a.ZTITLE as title, a.ZUUID as uid, a.ZMOVIEASSETSTATE as movieassets, 
                                            a.ZMOVIEDATA as moviedata, a.ZPHOTOSGRAPHDATA as photodata, b.[ZUUID] as keyphotouid, -16 as subtype 
                                            from ZMEMORY as a left join {0} as b on a.[ZKEYASSET] = b.Z_PK";

        private const string selectMemoryPhotos = "select ZMOVIEASSETSTATE as movieassets from ZMEMORY where ZUUID = @uid";

        private const string DeleteZADDITIONALASSETATTRIBUTES = "DELETE FROM ZADDITIONALASSETATTRIBUTES WHERE ZASSET = @photoId";
        private const string DeleteZGENERICASSET = "DELETE FROM ZGENERICASSET WHERE Z_PK = @photoId";

        private const string SelectPhotoId = "select Z_PK from ZGENERICASSET where ZUUID = @uid";
        /// <summary>
        /// In this statement and the next, {0} is the album entity number and {1} the asset entity
        /// number, e.g. Z_27ALBUMS and Z_3ASSETS.
        /// </summary>
        private const string SelectAlbumByPhotoId = "SELECT Z_{0}ALBUMS as albumId FROM Z_{0}ASSETS WHERE Z_{1}ASSETS = @photoId";
        private const string DeleteFromRelationTable = "DELETE FROM Z_{0}ASSETS WHERE Z_{1}ASSETS = @photoId";
        private const string SelectCoverId = "SELECT MAX(Z_{0}ASSETS) as coverId FROM Z_{1}ASSETS WHERE Z_{1}ALBUMS = @albumId";
        private const string SelectCover = "SELECT ZKEYASSET as coverId FROM ZGENERICALBUM WHERE Z_PK = @albumId";

        private const string ClearZADDITIONALASSETATTRIBUTES = "DELETE FROM ZADDITIONALASSETATTRIBUTES";
        private const string ClearZGENERICASSET = "DELETE FROM ZGENERICASSET";
        private const string ClearPhotoAlbum = "DELETE FROM Z_{0}ASSETS";

        private const string UpdateCover = "UPDATE ZGENERICALBUM SET ZKEYASSET = @coverId WHERE Z_PK = @albumId";
        private const string UpdateAlbumByAlbumId = "UPDATE ZGENERICALBUM SET ZCACHEDCOUNT = ZCACHEDCOUNT-1, ZCACHEDPHOTOSCOUNT = ZCACHEDPHOTOSCOUNT-1 WHERE Z_PK = @albumId";
        /// <summary>
        /// Has no WHERE clause, so it resets the counts and key asset of every ZGENERICALBUM row.
        /// </summary>
        private const string UpdateAlbum = "UPDATE ZGENERICALBUM SET ZCACHEDCOUNT = 0, ZCACHEDVIDEOSCOUNT = 0, ZCACHEDPHOTOSCOUNT = 0, ZKEYASSET = 0 ";

        // select virtual album photos
        private string selectVirtualAlbumPhotosSql;
        /// <summary>
        /// Same as selectVirtualAlbumPhotosSql, plus ordering by the relation table's Z_FOK column.
        /// </summary>
        private string selectVirtualAlbumPhotosOrderSql;
        private string selectCameraVirtualAlbumPhotos;
        private string selectCameraSelfies;
        private string selectCameraFavorites;
        private string selectCameraVideos;
        private string selectCameraBursts;
        private string selectCameraAllImport12;
        private string selectCameraAllImport;
        private string selectCameraLastImport;
        private string selectCameraPlaces;
        private string selectCameraPeople;
        private string selectDepthEffect;
        private string selectAnimatedGif;
        private string selectHiddenPhotos;

        /// <summary>
        /// Only stores the path and version, creates the helper and builds SQL text. Whether the
        /// file exists is checked later, through Exists, when InitPrimaryKeys runs.
        /// </summary>
        public PhotoDB5(string dbPath, Version dbVersion)
        {
            this.dbPath = dbPath;
            this.dbVersion = dbVersion;
            // to make SQLite understand date/time values in the columns
            this.connection = new ZALRELIN.Common.Data.SqliteHelper(dbPath, SQLiteDateFormats.UnixEpoch, DateTimeKind.Unspecified);
            InitSqls(dbVersion);
        }

        /// <summary>
        /// The finalizer passes false, and Dispose(bool) only touches the connection when that flag
        /// is true, so finalization releases nothing.
        /// </summary>
        ~PhotoDB5()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// connection is disposed only on the explicit Dispose path.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing && this.connection != null)
            {
                this.connection.Dispose();
            }
        }

        /// <summary>
        /// Loads Z_PRIMARYKEY once and keeps three entity numbers for relation-table names. The
        /// face-album number comes from the FaceAlbum row, or from LegacyFaceAlbum when that row is
        /// absent. From version 14, the asset number is the Asset row's own Z_ENT instead of its
        /// Z_SUPER. Example: an Asset row with id 3 and super 0 gives assetsuper 0 below 14 and 3
        /// from 14 on. If the file is missing, nothing is read and all numbers stay 0.
        /// </summary>
        private void InitPrimaryKeys()
        {
            if (Exists)
            {
                if (primaryKeys == null)
                {
                    primaryKeys = GetPrimayKeys();
                    PrimaryKey key = primaryKeys.Find(IsAlbumKey);
                    if (key != null)
                    {
                        albumsuper = key.super;
                    }
                    key = primaryKeys.Find(IsFaceAlbumKey);
                    if(key!=null)
                    {
                        facealbumsuper = key.super;
                    }
                    else
                    {
                        key = primaryKeys.Find(IsLegacyFaceAlbumKey);
                        if (key!=null)
                        {
                            facealbumsuper = key.super;
                        }
                    }
                    key = primaryKeys.Find(IsAssetKey);
                    if (key != null)
                    {
                        assetsuper = key.super;
                        if (dbVersion.Major >= 14)
                        {
                            assetsuper = key.id;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Names are compared without case, under the current culture.
        /// </summary>
        private bool IsAlbumKey(PrimaryKey key)
        {
            return string.Equals(key.name, "Album", StringComparison.CurrentCultureIgnoreCase);
        }

        private bool IsFaceAlbumKey(PrimaryKey key)
        {
            return string.Equals(key.name, "FaceAlbum", StringComparison.CurrentCultureIgnoreCase);
        }

        private bool IsLegacyFaceAlbumKey(PrimaryKey key)
        {
            return string.Equals(key.name, "LegacyFaceAlbum", StringComparison.CurrentCultureIgnoreCase);
        }

        private bool IsAssetKey(PrimaryKey key)
        {
            return string.Equals(key.name, "Asset", StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// File.Exists returns false, rather than throwing, for a missing file, a null path or a
        /// path it cannot check.
        /// </summary>
        public bool Exists
        {
            get { return File.Exists(dbPath); }
        }

        /// <summary>
        /// returns total photos count
        /// </summary>
        public int GetPhotoCount()
        {
            // Version 14 and later count ZASSET through ExecuteIntScalar. Older versions count
            // ZGENERICASSET and convert the scalar, since System.Data.SQLite returns count(*) as a
            // 64-bit integer.
            if (dbVersion.Major >= 14)
            {
                return connection.ExecuteIntScalar(selectPhotoCountSqliOS14);
            }
           return Convert.ToInt32(connection.ExecuteScalar(selectPhotoCountSql));
        }

        public AlbumKind GetAlbumKind(string uid)
        {
             // Delegates to QueryAlbumKind, which falls back to PhotoLib when the query throws.
             return this.QueryAlbumKind(uid);
        }
        /// <summary>
        /// returns list of albums
        /// </summary>
        public IList<IOSPhotoFolderRecord> GetAlbums()
        {
            // Builds the top-level folder list. Each album row, plus the trash row from version 8,
            // is filled as a folder record. Only one library folder and one camera folder are
            // kept, and only Real records with a title or a non-zero count are returned.
            // Afterwards a library folder is created if none was found, and the camera folder is
            // moved to, or created at, index 0.
            List<IOSPhotoFolderRecord> resultAlbums = new List<IOSPhotoFolderRecord>();

            IOSPhotoFolderRecord cameraFolder = null;
            IOSPhotoFolderRecord photoFolder =null;
            IList<AlbumInfo> albums = QueryAlbums();
            // QueryRecentlyDeletedAlbums returns null below version 8, so the trash folder is only
            // appended from 8 on.
            AlbumInfo recentlyDeleted = this.QueryRecentlyDeletedAlbums();
            if(recentlyDeleted!=null)
            {
                albums.Add(recentlyDeleted);
            }
            foreach (AlbumInfo album in albums)
            {
                try
                {
                    IOSPhotoFolderRecord record = new IOSPhotoFolderRecord();
                    album.Fill(record);
                    switch (album.kind)
                    {
                        case AlbumKind.Hidden:
                            if (string.IsNullOrEmpty(record.title))
                            {
                                record.title = ML.GetText("INF_Hidden", "Hidden");
                            }
                            break;
                        case PhotoDB5.AlbumKind.RecentlyDeleted:
                            // continue inside the try moves on to the next album, so an empty
                            // trash never becomes a folder.
                            if (album.photocount == 0) continue;                             
                            if (string.IsNullOrEmpty(record.title)) 
                            {
                                record.title = ML.GetText("INF_RecentlyDeleted", "Recently Deleted");
                            }
                            break;
                        case PhotoDB5.AlbumKind.People:
                            if (string.IsNullOrEmpty(record.title))
                            {
                                record.title = ML.GetText("INF_People", "People");
                            }
                            break;
                        case PhotoDB5.AlbumKind.PhotoLib:
                            // The first PhotoLib row wins; later ones are skipped before the
                            // filter.
                            if (photoFolder != null)
                            {
                                continue;
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(record.title))
                                {
                                    record.title = ML.GetText("INF_PhotoLibrary", "Photo Library");
                                }
                                photoFolder = record;
                            }
                            break;
                        // Camera and VirtualCamera share one slot: whichever appears first becomes
                        // the camera folder, and any later one is skipped.
                        case PhotoDB5.AlbumKind.Camera:
                        case PhotoDB5.AlbumKind.VirtualCamera:
                            if (cameraFolder != null)
                            {
                                continue;
                            }
                            else
                            {
                                cameraFolder = record;
                            }
                            break;
                    }

                    // Keeps only Real records that have a title or photos. Example: a User album
                    // gets Virtual from Fill and is left out, and so is a SharedStream row with an
                    // empty title and a count of 0.
                    if (record.albumType == AlbumType.Real && (!string.IsNullOrEmpty(record.title) || album.photocount != 0))
                    {
                        resultAlbums.Add(record);
                    }
                }
                catch (Exception err)
                {
                    // A failing album is logged with its title and skipped, so one bad row does
                    // not abort the list.
                    Loger.WriteLine(string.Format ("Parse Album {0} Error: ",album.title),err);
                    continue;
                }
            }

            // With a camera folder present, the new library folder goes to index 1; when the
            // camera folder is already first, [Camera, A] becomes [Camera, Library, A]. Without a
            // camera folder it goes to index 0.
            if(photoFolder==null)
            {
                photoFolder = new IOSPhotoFolderRecord(PHOTOLIB_ID, LIBALBUM_GUID, ML.GetText("INF_PhotoLibrary", "Photo Library"), MediaFolderCategory.MyMedia, AlbumType.Real);
                if(cameraFolder!=null)
                    resultAlbums.Insert(1, photoFolder);
                else
                    resultAlbums.Insert(0, photoFolder);
            }

            if(cameraFolder!=null)
            {
                // Moves an existing camera folder to index 0 when it is not already there.
                if (resultAlbums.Count > 1 && resultAlbums[0] != cameraFolder)
                {
                    resultAlbums.Remove(cameraFolder);
                    resultAlbums.Insert(0, cameraFolder);
                }
            }
            else if (cameraFolder == null)
            {
                // No Camera or VirtualCamera row was found, so a camera roll folder with id -2 and
                // a fixed uid is created at index 0.
                photoFolder = new IOSPhotoFolderRecord(-2, CameraAlbumGUID, ML.GetText("INF_PhotoCameraRoll", "Camera Roll"), MediaFolderCategory.CameraRoll, AlbumType.Real);
                resultAlbums.Insert(0, photoFolder);
            }

            return resultAlbums;
        }

        /// <summary>
        /// Turns album rows into favorite-folder records, skipping null entries, and keeps only
        /// virtual ones. People folders without a name are numbered in list order, so the first
        /// gets "People1" and the second "People2". A failure on one album is logged and that album
        /// is skipped.
        /// </summary>
        IList<IOSFavoriteFolderRecord> GetFolderRecords(List<AlbumInfo> albums)
        {
            int unkonwnCount = 0;
            List<IOSFavoriteFolderRecord> virtualAlbums = new List<IOSFavoriteFolderRecord>();
            foreach (AlbumInfo album in albums)
            {
                if (album == null) continue;
                try
                {
                    IOSFavoriteFolderRecord record = new IOSFavoriteFolderRecord();
                    album.Fill(record);
                    if(record.subClass==FavoriteSubClass.People && string.IsNullOrEmpty(album.title))
                    {
                        unkonwnCount++;
                        record.title = string.Format("People{0}", unkonwnCount);
                    }
                    if (record.albumType == AlbumType.Virtual)
                    {
                        // LastImport or DepthEffect kinds with a count of 0 are dropped even
                        // though they are virtual.
                        if ((album.kind == AlbumKind.LastImport || album.kind == AlbumKind.DepthEffect) && album.photocount == 0)
                        {
                            continue;
                        }
                        virtualAlbums.Add(record);
                    }

                }
                catch (Exception err)
                {
                    Loger.WriteLine(string.Format("Parse favorite album error: "), err);
                }
            }
            return virtualAlbums;
        }

        /// <summary>
        /// Collects the synthetic albums in a fixed order: favorites, selfies, videos, bursts,
        /// animated, one per camera subtype, all imports, places, people, then depth effect. Each
        /// query method returns null below its version. The first seven groups are only added with
        /// a count above zero, while places, people and depth effect are added whatever their
        /// count.
        /// </summary>
        IList<IOSFavoriteFolderRecord> GetVirtualFavoriteAlbums()
        {
            List<AlbumInfo> albums = new List<AlbumInfo>();

            AlbumInfo favorites = this.QueryFavoritesAlbum();
            if (favorites != null && favorites.photocount > 0)
            {
                albums.Add(favorites);
            }

            AlbumInfo selfies = this.QuerySelfiesAlbum();
            if (selfies != null && selfies.photocount > 0)
            {
                albums.Add(selfies);
            }


            AlbumInfo videos = this.QueryCameraVideosAlbum();
            if (videos != null && videos.photocount > 0)
            {
                albums.Add(videos);
            }

            AlbumInfo bursts = this.QueryCameraBurstsAlbum();
            if (bursts != null && bursts.photocount > 0)
            {
                albums.Add(bursts);
            }

            AlbumInfo gif = this.QueryCameraGifAnimatedAlbum();
            if(gif!=null&&gif.photocount>0)
            {
                albums.Add(gif);
            }

            IList<AlbumInfo> virtuals = this.QueryCameraVirtualAlbums();
            if (virtuals != null)
            {
                foreach (AlbumInfo album in virtuals)
                {
                    if (album.photocount > 0)
                    {
                        albums.Add(album);
                    }
                }
            }

            AlbumInfo allimport = this.QueryCameraAllImportAlbum();
            if (allimport != null && allimport.photocount > 0)
            {
                albums.Add(allimport);
            }

            AlbumInfo places = this.QueryPlacesAlbum();
            if (places != null)
                albums.Add(places);

            IList<AlbumInfo> peoples = this.QueryPeopleAlbums();
            if (peoples != null)
            {
                foreach (AlbumInfo people in peoples)
                    albums.Add(people);
            }

            AlbumInfo depthEffect = this.QueryDepthEffectAlbum();
            if (depthEffect != null)
            {
                albums.Add(depthEffect);
            }

            return GetFolderRecords(albums);
        }

        public IList<IOSFavoriteFolderRecord> GetFavoriteAlbums()
        {
            // Synthetic albums come first, then real album rows converted through the same Fill. A
            // Camera row, for example, has no kind case there, carries subtype 0, is marked Real
            // and is dropped.
            List<IOSFavoriteFolderRecord> virtualAlbums = new List<IOSFavoriteFolderRecord>();
            List<AlbumInfo> albums = new List<AlbumInfo>();
            // QueryAlbums returns an IList, so its rows are copied into a List to match the
            // parameter type of GetFolderRecords.
            albums.AddRange(QueryAlbums());
            virtualAlbums.AddRange(this.GetVirtualFavoriteAlbums());
            virtualAlbums.AddRange(this.GetFolderRecords(albums));
            return virtualAlbums;
        }

        /// <summary>
        /// returns list of photos from specified album
        /// </summary>
        public IList<IOSPhotoRecord> GetPhotos(IBaseIOSPhotoFolder folder)
        {
            // Converts each row of the category-specific query into a photo record. Records in the
            // iCloudCameraRoll or iCloudSharedAlbum categories are forced to SMA whatever Fill
            // chose, and in the trash category the Hidden attribute bit is cleared. A row that
            // throws is logged and skipped.
            List<IOSPhotoRecord> resultPhotos = new List<IOSPhotoRecord>();
            foreach (PhotoInfo photo in QueryPhotos(folder))
            {
                try
                {
                    IOSPhotoRecord record = new IOSPhotoRecord();
                    photo.Fill(record);
                    if (folder.Category == MediaFolderCategory.iCloudCameraRoll || folder.Category == MediaFolderCategory.iCloudSharedAlbum)
                    {
                        record.storeMedium = StoreMedium.SMA;
                    }
                    if (folder.Category == MediaFolderCategory.RecentlyDeleted)
                    {
                        // Clears only the Hidden bit and keeps all others, so attrs holding Hidden
                        // plus one other flag is left with just that other flag.
                        if ((record.attrs & MediaAttributes.Hidden) == MediaAttributes.Hidden)
                        {
                            record.attrs = record.attrs & ~MediaAttributes.Hidden;
                        }
                    }
                    resultPhotos.Add(record);
                }
                catch (Exception err)
                {
                    Loger.WriteLine(string.Format("Parse Photo {0} Error: ",photo.title),err);
                    continue;
                }
            }
            return resultPhotos;
        }

        public IList<IOSFavoriteItemRecord> GetPhotos(IBaseIOSFavoriteFolder folder)
        {
            List<IOSFavoriteItemRecord> resultPhotos = new List<IOSFavoriteItemRecord>();
            // Each favorite item is filled with a new random item id; a failing row is logged by
            // uid and skipped.
            foreach (FavoriteInfo photo in QueryPhotos(folder))
            {
                try
                {
                    IOSFavoriteItemRecord record = new IOSFavoriteItemRecord();
                    photo.Fill(record);
                    resultPhotos.Add(record);
                }
                catch (Exception err)
                {
                    Loger.WriteLine(string.Format( "Parse Photo {0} Error: ", photo.uid), err);
                    continue;
                }
            }
            return resultPhotos;
        }

        /// <summary>
        ///  returns record of Photo by id
        /// </summary>
        public IOSPhotoRecord GetPhoto(string uid)
        {
            // Version 8 and later bind the uid text; older versions bind the uid's bytes, matching
            // a blob ZUUID column. Only the first matching row with a filename is returned, and
            // null when there is none.
            object val;
            if(this.dbVersion.Major>=8)
            {
                val = uid;
            }
            else
                val = GuidHelper.GetBytes(uid);
            List<PhotoInfo> photos = connection.ExecuteDataList<PhotoInfo>(selectPhotoByZUUIDSql, new SQLiteParameter("@id", val));
            if (photos!=null && photos.Count>0)
            {
                IOSPhotoRecord record = new IOSPhotoRecord();
                photos[0].Fill(record);
                return record;
            }
            return null;
        }

        /// <summary>
        /// Linear search by id; returns null for a null or empty list or when no record matches.
        /// </summary>
        private IOSPhotoRecord FindLiveRecord(List<IOSPhotoRecord> list, int id)
        {
            if(list!=null&&list.Count>0)
            {
                foreach(IOSPhotoRecord record in list)
                {
                    if (record.id == id)
                        return record;
                }
            }
            return null;
        }

        /// <summary>
        /// Works in two steps: first the distinct non-zero ZKINDSUBTYPE values of untrashed assets,
        /// then one count query per value. Example: values 1 and 10 give two rows with subtypes 1
        /// and 10, which Fill later turns into the panorama and screenshot folders. Returns null
        /// below version 8 or when no subtype is found.
        /// </summary>
        private IList<AlbumInfo> QueryCameraVirtualAlbums()
        {
            if(dbVersion.Major>=8)
            {
                string tablename = "ZGENERICASSET";
                if (dbVersion.Major >= 14)
                {
                    tablename = "ZASSET";
                }
                string sql =string.Format( selectCameraVirtualAlbumType, tablename);
                List<CameraType> types = connection.ExecuteDataList<CameraType>(sql);
                if(types!=null&&types.Count>0)
                {
                    List<AlbumInfo> result = new List<AlbumInfo>();
                    foreach(CameraType type in types)
                    {
                        string sub = string.Format(selectCameraVirtualAlbums, tablename, type.cameratype);
                        result.AddRange(connection.ExecuteDataList<AlbumInfo>(sub));
                    }
                    return result;
                }
            }
            return null;
        }

        private PhotoDB5.AlbumInfo QueryCameraBurstsAlbum()
        {
            try
            {
                if (dbVersion.Major >= 8)
                {
                    string tablename = "ZGENERICASSET";
                    if (dbVersion.Major >= 14)
                    {
                        tablename = "ZASSET";
                    }
                    // Counts distinct burst identifiers, so a burst of many frames counts once.
                    string sql = string.Format(selectCameraBurstsAlbums, tablename);

                    // Errors from the count query are logged and turn into a null result.
                    return connection.ExecuteDataItem<AlbumInfo>(sql);
                }
            }
            catch(Exception err)
            {
                Loger.WriteLine("QueryCameraBurstsAlbum failed: ", err);
            }
            return null;
        }
        /// <summary>
        /// This query and the next four only run from version 18; below that they return null
        /// without touching the database.
        /// </summary>
        private AlbumInfo QueryRecentlySavedAlbums()
        {
            if (dbVersion.Major >= 18)
            {
                return connection.ExecuteDataItem<AlbumInfo>(selectRecentlySavedAlbum);
            }
            return null;
        }

        private AlbumInfo QueryRecentlyViewedAlbums()
        {
            if (dbVersion.Major >= 18)
            {
                return connection.ExecuteDataItem<AlbumInfo>(selectRecentlyViewedAlbum);
            }
            return null;
        }

        private AlbumInfo QueryRecentlyEditedAlbums()
        {
            if (dbVersion.Major >= 18)
            {
                return connection.ExecuteDataItem<AlbumInfo>(selectRecentlyEditedAlbum);
            }
            return null;
        }

        private List<AlbumInfo> QuerySharedAlbums()
        {
            if (dbVersion.Major >= 18)
            {
                return connection.ExecuteDataList<AlbumInfo>(selectSharedAlbum);
            }
            return null;
        }

        private List<AlbumInfo> QueryRecentlyActivityAlbums()
        {
            if(dbVersion.Major>=18)
            {
                return connection.ExecuteDataList<AlbumInfo>(selectActivityAlbum);
            }
            return null;
        }

        private PhotoDB5.AlbumInfo QueryCameraGifAnimatedAlbum()
        {
            // Animated row from version 11, matching the com.compuserve.gif type identifier.
            if (dbVersion.Major >= 11)
            {
                string tablename = "ZGENERICASSET";
                if (dbVersion.Major >= 14)
                {
                    tablename = "ZASSET";
                }
                string sql = string.Format(selectGifAnimatedAlbums, tablename);
                return connection.ExecuteDataItem<AlbumInfo>(sql);
            }
            return null;
        }

        private PhotoDB5.AlbumInfo QueryCameraVideosAlbum()
        {
            // The videos, favorites and selfies rows need version 8, 8 and 9 respectively.
            if (dbVersion.Major >= 8)
            {
                string tablename = "ZGENERICASSET";
                if (dbVersion.Major >= 14)
                {
                    tablename = "ZASSET";
                }
                string sql =string.Format(selectCameraVideosAlbums, tablename);
                return connection.ExecuteDataItem<AlbumInfo>(sql);
            }
            return null;
        }

        private PhotoDB5.AlbumInfo QueryFavoritesAlbum()
        {
            if (dbVersion.Major >= 8)
            {
                string tablename = "ZGENERICASSET";
                if (dbVersion.Major >= 14)
                {
                    tablename = "ZASSET";
                }
                string sql = string.Format(selectFavoritesAlbum, tablename);

                return connection.ExecuteDataItem<AlbumInfo>(sql);
            }
            return null;
        }

        private PhotoDB5.AlbumInfo QuerySelfiesAlbum()
        {
            if (dbVersion.Major >= 9)
            {
                string tablename = "ZGENERICASSET";
                if (dbVersion.Major >= 14)
                {
                    tablename = "ZASSET";
                }
                string sql =string.Format(selectSelfiesAlbum, tablename);
                return connection.ExecuteDataItem<AlbumInfo>(sql);
            }
            return null;
        }

        private IList<AlbumInfo> QueryPeopleAlbums()
        {
            // People albums are read from version 10. Person ids come from ZDETECTEDFACE below 12
            // and from ZFACECROP from 12, and the per-person row uses the version 17 column names
            // from 17 on. Example: version 17 reads ids from ZFACECROP and runs
            // selectPeopleAlbumiOS17 against ZASSET. A person whose query returns null is left
            // out, and with no ids at all the method returns null rather than an empty list.
            if (dbVersion.Major >= 10)
            {
                string sql = selectPeopleAlbumId;
                if (dbVersion.Major >= 12)
                {
                    sql = selectPeopleAlbumId12;
                }
                string tablename = "ZGENERICASSET";
                if (dbVersion.Major >= 14)
                {
                    tablename = "ZASSET";
                }
                string itemsql = string.Format(selectPeopleAlbum, tablename);
                if (dbVersion.Major >= 17)
                {
                    itemsql = string.Format(selectPeopleAlbumiOS17, tablename);
                }
                List<PeopleID> peopleIDs = connection.ExecuteDataList<PeopleID>(sql);
                if (peopleIDs != null && peopleIDs.Count > 0)
                {
                    List<AlbumInfo> albums = new List<AlbumInfo>();
                    foreach (PeopleID id in peopleIDs)
                    {
                        AlbumInfo album = connection.ExecuteDataItem<AlbumInfo>(itemsql, new SQLiteParameter("@id", id.pid));
                        if (album != null)
                            albums.Add(album);
                    }
                    return albums;
                }
            }
            return null;
        }

        private PhotoDB5.AlbumInfo QueryDepthEffectAlbum()
        {
            // Depth effect is read from version 10, with the query and table chosen by version; a
            // failing query is logged and gives null.
            if(dbVersion.Major>=10)
            {
                try
                {
                    string sql = selectDepthEffectAlbum;
                    string tablename = "ZGENERICASSET";
                    if (dbVersion.Major >= 14)
                    {
                        tablename = "ZASSET";
                    }
                    if (dbVersion.Major >= 15)
                    {
                        sql = selectDepthEffectAlbumiOS15;
                    }
                    string finalsql = string.Format(sql,tablename);
                    return connection.ExecuteDataItem<AlbumInfo>(finalsql);
                }
                catch(Exception err)
                {
                    Loger.WriteLine("QueryDepthEffectAlbum failed: ", err);
                }
            }
            return null;
        }

        private PhotoDB5.AlbumInfo QueryPlacesAlbum()
        {
            // Places row from version 10.
            if (dbVersion.Major >= 10)
            {
                string tablename = "ZGENERICASSET";
                if (dbVersion.Major >= 14)
                {
                    tablename = "ZASSET";
                }
                string sql =string.Format(selectPlaceAlbum, tablename);
                return connection.ExecuteDataItem<AlbumInfo>(sql);
            }
            return null;
        }

        private PhotoDB5.AlbumInfo QueryRecentlyDeletedAlbums()
        {
            // Trash row from version 8.
            if(dbVersion.Major>=8)
            {
                string tablename = "ZGENERICASSET";
                if (dbVersion.Major >= 14)
                {
                    tablename = "ZASSET";
                }
                string sql =string.Format(selectRecentlyDeletedAlbum, tablename);
                return connection.ExecuteDataItem<AlbumInfo>(sql);
            }
            return null;
        }

        private PhotoDB5.AlbumInfo QueryHiddenAlbums()
        {
            // Hidden row from version 12.
            if(dbVersion.Major>=12)
            {
                string tablename = "ZGENERICASSET";
                if (dbVersion.Major >= 14)
                {
                    tablename = "ZASSET";
                }
                string sql = string.Format( selectHiddenAlbum, tablename);
                return connection.ExecuteDataItem<AlbumInfo>(sql);
            }
            return null;
        }

        private AlbumInfo QueryCameraAllImportAlbum()
        {
            try
            {
                // Three variants: from 12, the ZIMPORTSESSION test on the chosen asset table; from
                // 8 to 11, the attributes test on ZGENERICASSET without trashed assets; below 8,
                // the same test with trashed assets included. Errors are logged and return null.
                InitPrimaryKeys();
                if (dbVersion.Major >= 12)
                {
                    string tablename = "ZGENERICASSET";
                    if (dbVersion.Major >= 14)
                    {
                        tablename = "ZASSET";
                    }
                    string sql =string.Format( selectCameraAllImportAlbums_12, tablename);
                    return connection.ExecuteDataItem<AlbumInfo>(sql);
                }
                else if (dbVersion.Major >= 8)
                {
                    return connection.ExecuteDataItem<AlbumInfo>(selectCameraAllImportAlbums_8);
                }
                else
                {
                    return connection.ExecuteDataItem<AlbumInfo>(selectCameraAllImportAlbums);
                }
            }
            catch (Exception err)
            {
                Loger.WriteLine("QueryCameraAllImportAlbum failed: ", err);
                return null;
            }
        }

        private AlbumKind QueryAlbumKind(string uid)
        {
            try
            {
                // Reads ZKIND for the album with this uid and casts it to AlbumKind; any exception
                // is logged at error level and reported as PhotoLib.
                string sql = "select ZKIND from ZGENERICALBUM where ZUUID = @uid";                
                return (AlbumKind)connection.ExecuteIntScalar(sql, new SQLiteParameter("@uid", uid));
            }
            catch(Exception err)
            {
                Loger.WriteLine("QueryAlbumKind failed: " + err, LogLevel.Error);
                return AlbumKind.PhotoLib;
            }
        }

        /// <summary>
        /// returns sql query to select albums
        /// </summary>
        private IList<AlbumInfo> QueryAlbums()
        {
            // Version 8 and later exclude trashed albums and add ZCLOUDLOCALSTATE, and from 18 the
            // cover comes from ZCUSTOMKEYASSET instead of ZKEYASSET. Older versions use the plain
            // query on ZGENERICALBUM.
            if (dbVersion.Major >= 8)
            {
                string tablename = "ZGENERICASSET";
                if(dbVersion.Major>=14)
                {
                    tablename = "ZASSET";
                }
                string sql =string.Format(selectIOS8AlbumsSql, tablename);
                if(dbVersion.Major>=18)
                {
                    sql = string.Format(selectIOS18AlbumsSql, tablename);
                }
                return connection.ExecuteDataList<AlbumInfo>(sql);
            }
            else
                return connection.ExecuteDataList<AlbumInfo>(selectAlbumsSql);
        }

        private IList<AlbumInfo> QueryMemoryAlbums()
        {
            // Each memory row becomes an AlbumInfo through AlbumMemoryInfo.Fill, keeping the
            // query's order.
            List<AlbumInfo> albums = new List<AlbumInfo>();
            string tablename = "ZGENERICASSET";
            if (dbVersion.Major >= 14)
            {
                tablename = "ZASSET";
            }
            string sql = string.Format(selectMemoryAlbums, tablename);
            IList<AlbumMemoryInfo> rows = connection.ExecuteDataReader<AlbumMemoryInfo>(sql, new SQLiteParameter[0]);
            foreach (AlbumMemoryInfo info in rows)
            {
                AlbumInfo album = new AlbumInfo();
                info.Fill(album);
                albums.Add(album);
            }
            return albums;
        }

        private IList<PhotoDB5.PhotoInfo> QueryPhotos(IBaseIOSPhotoFolder folder)
        {
            // MyMedia reads assets with saved type 256 (PhotoLib), and the trash, hidden and
            // camera categories have their own queries. Any other category is treated as an album
            // and read by the folder's IntId through the relation table.
            switch (folder.Category)
            {
                case MediaFolderCategory.MyMedia:
                    return this.connection.ExecuteDataList<PhotoInfo>(this.selectAlbumPhotosSql, new SQLiteParameter("@savedassettype", (int)AssetType.PhotoLib));
                case MediaFolderCategory.UnknownMediaFolder:
                    return this.connection.ExecuteDataList<PhotoInfo>(this.selectAlbumPhotosSql, new SQLiteParameter("@savedassettype", DbType.AnsiString));
                case MediaFolderCategory.RecentlyDeleted:
                    return this.connection.ExecuteDataList<PhotoInfo>(this.selectRecentlyDeletedPhotos);
                case MediaFolderCategory.Hidden:
                    return this.connection.ExecuteDataList<PhotoInfo>(this.selectHiddenPhotos);
                case MediaFolderCategory.CameraRoll:
                    return this.QueryCameraPhotos();
                default:
                    return this.QueryPhotos(folder.IntId);
            }
        }

        private IList<PhotoDB5.PhotoInfo> QueryPhotos(int albumId)
        {
            // The relation-table entity numbers must be loaded before the template is formatted;
            // version 8 and later also exclude trashed assets. Example: with 27 and 3, album id 5
            // reads rows of Z_27ASSETS where Z_27ALBUMS = 5, ordered by Z_FOK_3ASSETS.
            this.InitPrimaryKeys();
            if (this.dbVersion.Major >= 8)
            {
                string sql = string.Format(this.selectUserAlbumPhotosSqlIOS8, this.facealbumsuper, this.assetsuper);
                return this.connection.ExecuteDataList<PhotoInfo>(sql, new SQLiteParameter("@id", albumId));
            }
            else
            {
                string sql = string.Format(this.selectUserAlbumPhotosSql, this.facealbumsuper, this.assetsuper);
                return this.connection.ExecuteDataList<PhotoInfo>(sql, new SQLiteParameter("@id", albumId));
            }
        }

        private IList<FavoriteInfo> QueryVirtualAlbumPhotos(int albumId)
        {
            // From version 8 the statement returns the [order] column; below 8 the full photo
            // statement is used, whose result has no such column.
            this.InitPrimaryKeys();
            if (this.dbVersion.Major >= 8)
            {
                string sql = string.Format(this.selectVirtualAlbumPhotosOrderSql , this.facealbumsuper, this.assetsuper);
                return this.connection.ExecuteDataList<FavoriteInfo>(sql, new SQLiteParameter("@id", albumId));
            }
            else
                return this.connection.ExecuteDataList<FavoriteInfo>(string.Format(this.selectUserAlbumPhotosSql, this.facealbumsuper, this.assetsuper), new SQLiteParameter("@id", albumId));
        }

        public IList<IOSPhotoRecord> GetCameraPhotos()
        {
            // Unlike GetPhotos, a row that throws is not caught here; the connection is closed
            // once all rows are converted.
            List<IOSPhotoRecord> resultPhotos = new List<IOSPhotoRecord>();
            foreach (PhotoInfo photo in this.QueryCameraPhotos())
            {
                IOSPhotoRecord record = new IOSPhotoRecord();
                photo.Fill(record);
                resultPhotos.Add(record);
            }
            this.connection.Close();
            return resultPhotos;
        }

        /// <summary>
        /// returns list of photos from Camera Roll folder
        /// </summary>
        private IList<PhotoDB5.PhotoInfo> QueryCameraPhotos()
        {
            // Camera roll covers saved asset types 0, 1, 3, 5 and 6. From version 8, trashed
            // assets are left out and rows come in added-date order; older versions use sort-token
            // order.
            InitPrimaryKeys();
            if (dbVersion.Major >= 8)
            {
                return connection.ExecuteDataList<PhotoInfo>(string.Format(selectUserCameraPhotosSqlIOS8_SE, this.facealbumsuper, this.assetsuper));
            }
            else
                return connection.ExecuteDataList<PhotoInfo>(string.Format(selectUserCameraPhotosSql_SE, this.facealbumsuper, this.assetsuper));
        }

        // select videos for Videos fixed album
        private IList<FavoriteInfo> QueryCameraVideos()
        {
            // This query and the single-statement queries for animated images, people, depth
            // effect, places, selfies and favorites each check their minimum version, load the
            // primary keys and run a prebuilt statement. They return null when the version is too
            // low.
            if (dbVersion.Major >= 8)
            {
                InitPrimaryKeys();
                return connection.ExecuteDataList<FavoriteInfo>(selectCameraVideos);
            }
            else
                return null;
        }
        // select Gif
        private IList<FavoriteInfo> QueryAnimatedGif()
        {
            if(dbVersion.Major>=11)
            {
                InitPrimaryKeys();
                return connection.ExecuteDataList<FavoriteInfo>(selectAnimatedGif);
            }
            return null;
        }

        // select people
        private IList<FavoriteInfo> QueryPeople(int folderid)
        {
            if(dbVersion.Major>=10)
            {
                InitPrimaryKeys();
                // folderid is the person's Z_PK, which the People favorite folder keeps as its id.
                return connection.ExecuteDataList<FavoriteInfo>(selectCameraPeople, new SQLiteParameter("@folderid", folderid));
            }
            return null;
        }
        // select DepthEffect

        private IList<FavoriteInfo> QueryDepthEffect()
        {
            if (dbVersion.Major >= 10)
            {
                InitPrimaryKeys();
                return connection.ExecuteDataList<FavoriteInfo>(selectDepthEffect);
            }
            else
                return null;
        }

        // select Places
        private IList<FavoriteInfo> QueryPlaces()
        {
            if (dbVersion.Major >= 10)
            {
                InitPrimaryKeys();
                return connection.ExecuteDataList<FavoriteInfo>(selectCameraPlaces);
            }
            return null;
        }
        // select Selfies fixed album

        private IList<FavoriteInfo> QuerySelfies()
        {
            if (dbVersion.Major >= 9)
            {
                InitPrimaryKeys();
                return connection.ExecuteDataList<FavoriteInfo>(selectCameraSelfies);
            }
            return null;
        }

        // select Favorites fixed album
        private IList<FavoriteInfo> QueryFavorites()
        {
            if (dbVersion.Major >= 8)
            {
                InitPrimaryKeys();
                return connection.ExecuteDataList<FavoriteInfo>(selectCameraFavorites);
            }
            else
                return null;
        }

        private IList<FavoriteInfo> QueryCameraAllImport()
        {
            // From version 12 the asset's ZIMPORTSESSION column is tested; earlier versions test
            // the attributes' ZIMPORTSESSIONID.
            InitPrimaryKeys();
            if(dbVersion.Major>=12)
            {
                return connection.ExecuteDataList<FavoriteInfo>(selectCameraAllImport12);
            }
            else
                return connection.ExecuteDataList<FavoriteInfo>(selectCameraAllImport);
        }

        private IList<PhotoInfo> QueryRecentlyDeleted()
        {
            if (dbVersion.Major >= 8)
            {
                InitPrimaryKeys();
                return connection.ExecuteDataList<PhotoInfo>(selectRecentlyDeletedPhotos);
            }
            else
                return null;
        }

        private IList<FavoriteInfo> QueryCameraVirtualAlbumPhotos(int cameratype)
        {
            if (dbVersion.Major >= 8)
            {
                InitPrimaryKeys();
                // cameratype is formatted into the statement as a number, so 101 gives
                // ZKINDSUBTYPE = 101.
                string sql = string.Format(selectCameraVirtualAlbumPhotos, cameratype);
                return connection.ExecuteDataList<FavoriteInfo>(sql);
            }
            return null;
        }

        private IList<FavoriteInfo> QueryCameraBursts()
        {
            // Runs one query per distinct burst identifier. GROUP BY ZAVALANCHEUUID collapses each
            // burst to a single row, so three bursts give at most three items. Returns null below
            // version 8.
            if(dbVersion.Major>=8)
            {
                InitPrimaryKeys();
                string tablename = "ZGENERICASSET";
                if (dbVersion.Major >= 14)
                {
                    tablename = "ZASSET";
                }
                string sql = string.Format(selectCameraBurstsUUID, tablename);
                List<CameraBurstsUUID> result = connection.ExecuteDataList<CameraBurstsUUID>(sql);
                List<FavoriteInfo> items = new List<FavoriteInfo>();
                foreach(CameraBurstsUUID uuid in result)
                {

                    string tsql = string.Format(selectCameraBursts, facealbumsuper, assetsuper);
                    items.AddRange(connection.ExecuteDataList<FavoriteInfo>(tsql, new SQLiteParameter("@burstsuuid", uuid.burstsuuid)));
                }
                return items;
            }
            return null;
        }

        private IList<FavoriteInfo> QueryPhotos(IBaseIOSFavoriteFolder folder)
        {
            // The numbers passed to QueryCameraVirtualAlbumPhotos are the positive Kindsubtype
            // values: 2 live photos, 10 screenshots, 102 time-lapse, 101 slow motion and 1
            // panoramas. Subclasses without a case, such as user albums, are read through the
            // relation table by the folder's IntId.
            switch(folder.SubClass)
            {
                case FavoriteSubClass.Animated:
                    return QueryAnimatedGif();
                case FavoriteSubClass.DepthEffect:
                    return QueryDepthEffect();
                case FavoriteSubClass.People:
                    return QueryPeople((int)folder.IntId);
                case FavoriteSubClass.Places:
                    return QueryPlaces();
                case FavoriteSubClass.Favorites:
                    return QueryFavorites();
                case FavoriteSubClass.LivePhotos:
                    return QueryCameraVirtualAlbumPhotos(2);
                case FavoriteSubClass.AllImport:
                    return QueryCameraAllImport();
                case FavoriteSubClass.Screenshots:
                    return QueryCameraVirtualAlbumPhotos(10);
                case FavoriteSubClass.Bursts:
                    // Reading the bursts also sets the folder's key photo to the first burst's
                    // uid.
                    IList<FavoriteInfo> bursts = QueryCameraBursts();
                    if(bursts!=null&&bursts.Count>0)
                        folder.KeyPhotoId = ValueToGuidString(bursts[0].uid);
                    return bursts;
                case FavoriteSubClass.TimeLapse:
                    return QueryCameraVirtualAlbumPhotos(102);
                case FavoriteSubClass.SloMo:
                    return QueryCameraVirtualAlbumPhotos(101);
                case FavoriteSubClass.Videos:
                    return QueryCameraVideos();
                case FavoriteSubClass.Panoramas:
                    return QueryCameraVirtualAlbumPhotos(1);
                case FavoriteSubClass.Selfies:
                    return QuerySelfies();
            }
            return QueryVirtualAlbumPhotos(folder.IntId);
        }

        private List<PrimaryKey> GetPrimayKeys()
        {
            return connection.ExecuteDataList<PrimaryKey>(selectPrimaryKeySql);
        }

        /// <summary>
        /// Byte arrays are parsed as a GUID, strings pass through unchanged and Guid values are
        /// formatted; anything else, null included, gives an empty string.
        /// </summary>
        private static string ValueToGuidString(object value)
        {
            if (value is byte[])
            {
                return GuidHelper.ToUUIDString(GuidHelper.Parse((byte[])value));
            }
            else if(value is string)
            {
                return (string)value;
            }
            else if(value is Guid)
            {
                return GuidHelper.ToUUIDString((Guid)value);
            }
            else
                return string.Empty;
        }

        private void InitSqls(Version version)
        {
            // Builds the shared column list and every statement built on it. Columns are appended
            // by version: 12 gets the base list plus the 7, 10 and 8 parts, while 18 takes its own
            // branch instead of the 8 part. Templates keep {0} and {1} for the relation-table
            // numbers, and {0} alone for the camera subtype.
            selectPhotoFieldsSql = "select DISTINCT asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, cast(ZDATECREATED as double) as datecreated, cast(ZMODIFICATIONDATE as double) as datemodified, ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration, ZORIGINALFILENAME as originalfilename, ZUNIFORMTYPEIDENTIFIER as uti ";

            if (version.Major >= 7)
            {
                // kindsubtype for Panorama and HDR pictures, editorid for editors of the picture
                selectPhotoFieldsSql += ", ZKINDSUBTYPE as kindsubtype, ZEDITORBUNDLEID as editorid  ";
            }

            if (version.Major >= 10)
            {
                // latitude and longitude of the picture
                selectPhotoFieldsSql += ", ZLATITUDE as latitude, ZLONGITUDE as longitude";
            }
            if(version.Major>=18)
            {
               // Version 18 reads ZADJUSTMENTSSTATE instead of ZHASADJUSTMENTS. It computes
               // viewTime by adding a fixed offset to ZLASTVIEWEDDATE and reading the result as
               // Unix seconds in local time.
               selectPhotoFieldsSql += ", ZTITLE as title, DATETIME(addasset.ZLASTVIEWEDDATE + 978307200, 'unixepoch', 'localtime') as viewTime, cast(asset.ZADDEDDATE as double) as addeddbTime, ZADJUSTMENTSSTATE as isadjustments, ZFAVORITE, ZAVALANCHEUUID, ZAVALANCHEPICKTYPE, ZMOMENT, ZISRECENTLYSAVED as isRecentlysaved, addasset.ZVIEWCOUNT as viewcount ";
            }
            else if (version.Major >= 8)
            {
                // for the picture title, date added, has adjustments
                selectPhotoFieldsSql += ", ZTITLE as title, cast(asset.ZADDEDDATE as double) as addeddbTime, ZHASADJUSTMENTS as isadjustments, ZFAVORITE, ZAVALANCHEUUID, ZAVALANCHEPICKTYPE, ZMOMENT ";
            }
            // Same FROM choice as in selectPhotosSql, kept separate because some templates insert
            // columns between the field list and it.
            string sql = selectPhotoFromSql;
            if (version.Major >= 14)
            {
                sql = selectPhotoFromSqliOS14;
            }
            selectPhotosSql = selectPhotoFieldsSql + sql;

            // Library and unknown-folder photos, bound by @savedassettype, in sort-token order.
            selectAlbumPhotosSql = selectPhotosSql + " where ZFILENAME is not null and  asset.ZSAVEDASSETTYPE = @savedassettype order by asset.ZSORTTOKEN ASC";
            // GetPhoto binds the uid as @id.
            selectPhotoByZUUIDSql = selectPhotosSql + " where ZFILENAME is not null and [ZUUID] = @id";

            selectUserAlbumPhotosSql = selectPhotoFieldsSql + sql + " left join Z_{0}ASSETS as assets on assets.Z_{1}ASSETS = asset.Z_PK where ZFILENAME is not null and assets.Z_{0}ALBUMS = @id order by assets.Z_FOK_{1}ASSETS ASC";

            // Adds ZTRASHEDSTATE as deletestate before the FROM clause, for the version 8 album
            // template.
            selectiOS8UserAlbumPhotoSql = selectPhotoFieldsSql + ", ZTRASHEDSTATE as deletestate " + sql;

            selectUserAlbumPhotosSqlIOS8 = selectiOS8UserAlbumPhotoSql + " left join Z_{0}ASSETS as assets on assets.Z_{1}ASSETS = asset.Z_PK where ZFILENAME is not null and ZTRASHEDSTATE = 0 and assets.Z_{0}ALBUMS = @id order by assets.Z_FOK_{1}ASSETS ASC ";
            
            // Camera roll templates admit saved asset types 3, 6, 1, 5 and 0; the version 8
            // variant also excludes trashed assets and orders by added date.
            selectUserCameraPhotosSql_SE = selectPhotosSql + " left join Z_{0}ASSETS as assets on assets.Z_{1}ASSETS = asset.Z_PK where ZFILENAME is not null and (asset.ZSAVEDASSETTYPE = 3 or asset.ZSAVEDASSETTYPE = 6 or asset.ZSAVEDASSETTYPE = 1 or asset.ZSAVEDASSETTYPE = 5 or" + " asset.ZSAVEDASSETTYPE = 0) order by asset.ZSORTTOKEN ASC";

            selectUserCameraPhotosSqlIOS8_SE = selectPhotosSql + " left join Z_{0}ASSETS as assets on assets.Z_{1}ASSETS = asset.Z_PK where ZFILENAME is not null and ZTRASHEDSTATE = 0 and (" + "asset.ZSAVEDASSETTYPE = 3 or asset.ZSAVEDASSETTYPE = 6 or asset.ZSAVEDASSETTYPE = 1 or asset.ZSAVEDASSETTYPE = 5 or asset.ZSAVEDASSETTYPE = 0) order by asset.ZADDEDDATE ASC";
            
            // Trash photos, most recently trashed first.
            selectRecentlyDeletedPhotos = selectPhotosSql + " where ZTRASHEDSTATE = 1 order by asset.ZTRASHEDDATE DESC";

            // These three statements exist only from version 18; below that their fields stay
            // null.
            if(version.Major>=18)
            {
                selectRecentlyEditedPhotos = selectPhotosSql + ", ZUNMANAGEDADJUSTMENT as adjustment  where asset.Z_PK = adjustment.ZASSETATTRIBUTES and asset.ZTRASHEDSTATE = 0";

                selectRecentlySavedPhotos = selectPhotosSql + "  where asset.ZISRECENTLYSAVED > 0 and asset.ZSAVEDASSETTYPE != 12 and asset.ZTRASHEDSTATE = 0  and asset.ZHIDDEN = 0";

                // Keeps assets viewed in the last 14 days by comparing viewTime with the current
                // time minus 14 days, newest view first.
                selectRecentlyViewedPhotos = selectPhotosSql + " where viewTime is not null and datetime('now', '-14 day') < viewTime and asset.ZTRASHEDSTATE = 0  and asset.ZHIDDEN = 0 and (asset.ZSAVEDASSETTYPE = 3 or asset.ZSAVEDASSETTYPE = 6 or asset.ZSAVEDASSETTYPE = 1 or asset.ZSAVEDASSETTYPE = 5 or asset.ZSAVEDASSETTYPE = 0) order by viewTime desc";
            }

            // {1} is the asset entity number, which names the Z_FOK position column used as each
            // item's order.
            string sqlvirtual = "select DISTINCT asset.Z_PK as id, ZUUID as uid, ZSAVEDASSETTYPE as assetype, assets.Z_FOK_{1}ASSETS as [order] ";

            selectVirtualAlbumPhotosSql = sqlvirtual + sql + " left join Z_{0}ASSETS as assets on assets.Z_{1}ASSETS = asset.Z_PK where ZFILENAME is not null and assets.Z_{0}ALBUMS = @id";

            selectVirtualAlbumPhotosOrderSql = selectVirtualAlbumPhotosSql + " order by assets.Z_FOK_{1}ASSETS ASC";

            selectCameraSelfies = selectPhotosSql + " where ZTRASHEDSTATE = 0 and addasset.ZCAMERACAPTUREDEVICE = 1 order by asset.ZSORTTOKEN ASC";

            selectCameraFavorites = selectPhotosSql + " where ZTRASHEDSTATE = 0 and ZFAVORITE=1 order by asset.ZSORTTOKEN ASC";

            // {0} is left for QueryCameraVirtualAlbumPhotos to fill with the subtype number.
            selectCameraVirtualAlbumPhotos = selectPhotosSql + " where ZTRASHEDSTATE = 0  and ZKINDSUBTYPE = {0} order by asset.ZSORTTOKEN ASC";

            selectCameraVideos = selectPhotosSql + "  where ZTRASHEDSTATE = 0 and ZKIND = 1 order by asset.ZSORTTOKEN ASC";

        
            selectAnimatedGif = selectPhotosSql + " where ZTRASHEDSTATE = 0 and ZUNIFORMTYPEIDENTIFIER = 'com.compuserve.gif'";

            // @burstsuuid selects one burst, and grouping by that uuid returns one row for it.
            selectCameraBursts = selectPhotosSql + " left join Z_{0}ASSETS as assets on assets.Z_{1}ASSETS = asset.Z_PK  where ZTRASHEDSTATE = 0 and ZAVALANCHEUUID = @burstsuuid group by ZAVALANCHEUUID order by asset.ZSORTTOKEN ASC";

            selectCameraAllImport = selectPhotosSql + " where ZTRASHEDSTATE = 0 and addasset.ZIMPORTSESSIONID is not null";

            selectCameraAllImport12 = selectPhotosSql + " where ZTRASHEDSTATE = 0 and ZIMPORTSESSION is not null";

            // The scalar subquery takes its first row, which under ORDER BY Z_PK DESC is the
            // import session of the highest attribute Z_PK.
            selectCameraLastImport = selectPhotosSql + " where ZTRASHEDSTATE = 0 and addasset.ZIMPORTSESSIONID = (select ZIMPORTSESSIONID from ZADDITIONALASSETATTRIBUTES where ZIMPORTSESSIONID is not null  order by Z_PK desc)";

            selectCameraPlaces = selectPhotosSql + " where ZTRASHEDSTATE = 0 and addasset.ZLOCATIONHASH != 0 and addasset.ZLOCATIONHASH is not null";

            // Assets with a detected face for the person bound as @folderid; from version 17 the
            // face columns are ZASSETFORFACE and ZPERSONFORFACE.
            selectCameraPeople = selectPhotosSql + "where ZTRASHEDSTATE = 0 and asset.Z_PK in (select distinct ZASSET from ZDETECTEDFACE where ZPERSON = @folderid)";
            if(version.Major>=17)
            {
                selectCameraPeople = selectPhotosSql + "where ZTRASHEDSTATE = 0 and asset.Z_PK in (select distinct ZASSETFORFACE from ZDETECTEDFACE where ZPERSONFORFACE = @folderid)";
            }
            // Depth effect photos match ZDEPTHTYPE = 1 from version 15 and a ZCUSTOMRENDEREDVALUE
            // of 8 or 9 before that, the same split as the two count queries.
            if(version.Major>=15)
            {
                selectDepthEffect = selectPhotosSql + " where ZTRASHEDSTATE = 0 and ZDEPTHTYPE = 1";
            }
            else
            {
               selectDepthEffect = selectPhotosSql + " where ZTRASHEDSTATE = 0 and (ZCUSTOMRENDEREDVALUE = 8 or ZCUSTOMRENDEREDVALUE = 9)";
            }
            // Hidden photos that are not in the trash.
            selectHiddenPhotos = selectPhotosSql + " where ZTRASHEDSTATE = 0 and ZHIDDEN = 1";
        }
    }
}
