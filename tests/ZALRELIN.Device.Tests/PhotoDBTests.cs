using System;
using System.Collections.Generic;
using Xunit;
using ZALRELIN.Device.Base.Photos;

namespace ZALRELIN.Device.Tests
{
    public class PhotoDBTests
    {
        class Folder : IBaseIOSPhotoFolder, IBaseIOSFavoriteFolder
        {
            public MediaFolderCategory Category { get; set; }
            public FavoriteSubClass SubClass { get; set; }
            public int IntId { get; set; }
            public string KeyPhotoId { get; set; }
        }

        /// <summary>
        /// Photos.sqlite with the columns PhotoDB5 reads: a camera roll and a user album "Trip";
        /// asset 1 a favourite live HEIC photo with Anna's face, 2 a video in Trip, 3 trashed. iOS 14 keeps assets
        /// in ZASSET and names the album join by the Asset entity, iOS 13 in ZGENERICASSET by its
        /// super entity; iOS 17 links a face by ZPERSONFORFACE and ZASSETFORFACE.
        /// </summary>
        internal static string CreatePhotos(TestDb db, int major)
        {
            string asset = major >= 14 ? "ZASSET" : "ZGENERICASSET";
            return db.Create("Photos.sqlite",
                "create table Z_PRIMARYKEY (Z_ENT integer, Z_NAME varchar, Z_SUPER integer, Z_MAX integer)",
                major >= 14 ? "insert into Z_PRIMARYKEY values (3, 'Asset', 0, 3)" : "insert into Z_PRIMARYKEY values (4, 'Asset', 3, 3)",
                "insert into Z_PRIMARYKEY values (27, 'FaceAlbum', 26, 0)",
                "create table ZGENERICALBUM (Z_PK integer, ZUUID varchar, ZKIND integer, ZCACHEDCOUNT integer, ZTITLE varchar, ZKEYASSET integer, ZCLOUDLOCALSTATE integer, ZTRASHEDSTATE integer)",
                "insert into ZGENERICALBUM values (1, 'CAMERA-UUID', 1000, 2, null, 1, 0, 0)",
                "insert into ZGENERICALBUM values (2, 'TRIP-UUID', 2, 1, 'Trip', 2, 0, 0)",
                "create table " + asset + " (Z_PK integer, ZUUID varchar, ZKIND integer, ZKINDSUBTYPE integer, ZDIRECTORY varchar, ZFILENAME varchar, " +
                    "ZTHUMBNAILINDEX integer, ZDATECREATED real, ZMODIFICATIONDATE real, ZADDEDDATE real, ZSAVEDASSETTYPE integer, ZCOMPLETE integer, " +
                    "ZLOCATIONDATA blob, ZDURATION real, ZUNIFORMTYPEIDENTIFIER varchar, ZEDITORBUNDLEID varchar, ZLATITUDE real, ZLONGITUDE real, " +
                    "ZTITLE varchar, ZHASADJUSTMENTS integer, ZFAVORITE integer, ZAVALANCHEUUID varchar, ZAVALANCHEPICKTYPE integer, ZMOMENT integer, " +
                    "ZTRASHEDSTATE integer, ZTRASHEDDATE real, ZHIDDEN integer, ZSORTTOKEN real, ZADDITIONALATTRIBUTES integer, ZIMPORTSESSION integer, " +
                    "ZCUSTOMRENDEREDVALUE integer, ZDEPTHTYPE integer)",
                "insert into " + asset + " values (1, 'PHOTO-1', 0, 2, 'DCIM/100APPLE', 'IMG_0001.HEIC', 0, 600000000, 600000000, 600000001, 3, 1, null, 0, " +
                    "'public.heic', null, 0, 0, null, 0, 1, null, 0, 0, 0, null, 0, 1, 1, null, 0, 0)",
                "insert into " + asset + " values (2, 'VIDEO-2', 1, 0, 'DCIM/100APPLE', 'IMG_0002.MOV', 0, 600000100, 600000100, 600000101, 3, 1, null, 12.5, " +
                    "'com.apple.quicktime-movie', null, 0, 0, null, 0, 0, null, 0, 0, 0, null, 0, 2, 2, null, 0, 0)",
                "insert into " + asset + " values (3, 'PHOTO-3', 0, 0, 'DCIM/100APPLE', 'IMG_0003.JPG', 0, 600000200, 600000200, 600000201, 3, 1, null, 0, " +
                    "'public.jpeg', null, 0, 0, null, 0, 0, null, 0, 0, 1, 600000300, 0, 3, 3, null, 0, 0)",
                "create table ZADDITIONALASSETATTRIBUTES (Z_PK integer, ZASSET integer, ZORIGINALFILESIZE integer, ZORIGINALWIDTH integer, " +
                    "ZORIGINALHEIGHT integer, ZORIGINALFILENAME varchar, ZCAMERACAPTUREDEVICE integer, ZLOCATIONHASH integer)",
                "insert into ZADDITIONALASSETATTRIBUTES values (1, 1, 2048, 4032, 3024, 'IMG_0001.HEIC', 0, 0)",
                "insert into ZADDITIONALASSETATTRIBUTES values (2, 2, 9000, 1920, 1080, 'IMG_0002.MOV', 0, 0)",
                "insert into ZADDITIONALASSETATTRIBUTES values (3, 3, 1000, 640, 480, 'IMG_0003.JPG', 0, 0)",
                "create table Z_26ASSETS (Z_26ALBUMS integer, Z_3ASSETS integer, Z_FOK_3ASSETS integer)",
                "insert into Z_26ASSETS values (2, 2, 1)",
                "create table ZFACECROP (ZPERSON integer)",
                "insert into ZFACECROP values (1)",
                "create table ZPERSON (Z_PK integer, ZPERSONUUID varchar, ZFACECOUNT integer, ZFULLNAME varchar)",
                "insert into ZPERSON values (1, 'PERSON-1', 1, 'Anna')",
                major >= 17 ? "create table ZDETECTEDFACE (ZPERSONFORFACE integer, ZASSETFORFACE integer)" : "create table ZDETECTEDFACE (ZPERSON integer, ZASSET integer)",
                "insert into ZDETECTEDFACE values (1, 1)");
        }

        [Theory]
        [InlineData(13)]
        [InlineData(14)]
        [InlineData(17)]
        public void ListsAlbumsFavouritesAndPhotos(int major)
        {
            using (TestDb db = new TestDb())
            using (PhotoDB5 photos = new PhotoDB5(CreatePhotos(db, major), new Version(major, 0)))
            {
                Assert.Equal(3, photos.GetPhotoCount());

                IList<IOSPhotoFolderRecord> albums = photos.GetAlbums();
                Assert.Equal(new[] { "Camera Roll", "Photo Library", "Recently Deleted" }, Titles(albums));
                Assert.Equal(MediaFolderCategory.CameraRoll, albums[0].category);

                IList<IOSFavoriteFolderRecord> favourites = photos.GetFavoriteAlbums();
                IOSFavoriteFolderRecord favoritesAlbum = Find(favourites, FavoriteSubClass.Favorites);
                IOSFavoriteFolderRecord trip = Find(favourites, FavoriteSubClass.UserAlbum);
                Assert.Equal("Trip", trip.title);
                Assert.NotNull(Find(favourites, FavoriteSubClass.Videos));
                Assert.NotNull(Find(favourites, FavoriteSubClass.LivePhotos));

                IList<IOSPhotoRecord> camera = photos.GetPhotos((IBaseIOSPhotoFolder)new Folder { Category = MediaFolderCategory.CameraRoll });
                Assert.Equal(2, camera.Count);
                IOSPhotoRecord live = camera[0];
                Assert.Equal("PHOTO-1", live.uid);
                Assert.Equal("DCIM/100APPLE/IMG_0001.HEIC", live.path);
                Assert.Equal(new System.Drawing.Size(4032, 3024), live.resolution);
                Assert.Equal(IOSPhotoStates.LivePhoto | IOSPhotoStates.Heic | IOSPhotoStates.Favorited, live.state);
                Assert.Equal("DCIM/100APPLE/IMG_0001.MOV", live.LivePhotoPath);
                Assert.Equal(MediaType.movie, camera[1].mediaType);

                Assert.Equal(new[] { "PHOTO-1" }, MediaIds(photos.GetPhotos((IBaseIOSFavoriteFolder)new Folder { SubClass = FavoriteSubClass.Favorites })));
                Assert.Equal(new[] { "VIDEO-2" }, MediaIds(photos.GetPhotos((IBaseIOSFavoriteFolder)new Folder { SubClass = FavoriteSubClass.UserAlbum, IntId = trip.id })));
                Assert.Equal(new[] { "PHOTO-1" }, MediaIds(photos.GetPhotos((IBaseIOSFavoriteFolder)new Folder { SubClass = FavoriteSubClass.People, IntId = Find(favourites, FavoriteSubClass.People).id })));
                Assert.Equal("IMG_0003.JPG", photos.GetPhoto("PHOTO-3").filename);
            }
        }

        static string[] Titles(IList<IOSPhotoFolderRecord> records)
        {
            List<string> titles = new List<string>();
            foreach (IOSPhotoFolderRecord record in records)
            {
                titles.Add(record.title);
            }
            return titles.ToArray();
        }

        static IOSFavoriteFolderRecord Find(IList<IOSFavoriteFolderRecord> records, FavoriteSubClass subClass)
        {
            foreach (IOSFavoriteFolderRecord record in records)
            {
                if (record.subClass == subClass)
                {
                    return record;
                }
            }
            return null;
        }

        static string[] MediaIds(IList<IOSFavoriteItemRecord> items)
        {
            List<string> ids = new List<string>();
            foreach (IOSFavoriteItemRecord item in items)
            {
                ids.Add(item.mediaId);
            }
            return ids.ToArray();
        }
    }
}
