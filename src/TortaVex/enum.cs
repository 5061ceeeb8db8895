namespace TortaVex
{
  public enum NetworkConstants
  {
    TEMP_BUFFER_SIZE = 32768, //32 Kb
    MSG_LOW_HEADER_LEN = 24 +2 +4 +2,
    FRAME_SIZE = 1300
  }

  //Message types

  public enum MessageType
  {
    //Where available same numbers are used as in the old protocol
    None = 0,
    //from client to server
    ConnectionRequestDetails = 2,
    //from server to client
    ConnectionRequestLocal = 3,
    //From client to server
    ConnectLocal = 4,
    //from server to client
    NATPunch = 5,
    //from server to client
    Shutdown = 8,

    NewVersionAvailable = 9,

    VellenoPoll = 33,
    //from client to version manager 1st connection attmept
    VellenoClientLogin = 34,
    //from client to version manager after 1st connection attmpt
    VellenoLogin = 35,
    LowLevelFragment = 52,
    LostMessage = 53,

    //from client to server
    ConnectionRequest = 60,
    //from server to client
    Connect = 61,
    //From anybody to anybody
    GetServerInfo = 62,

    //From anybody to anybody
    ServerInfo = 63,


    //From Admin to server, Upload to server
    FileUploadChunk = 82,
    //From server to admin
    NextFileUploadChunk = 83,

    //PHOTO DELIVERY ETC

    //new itunes/azure version commands
    GetRootAlbums = 4000,
    RootAlbums = 4001,

    FolderAlbumInfoByID = 4003,
    PictureByID = 4005,
    GetThumbnailByID = 4006,
    ThumbnailByID = 4007,

    GetThumbnailiPad = 4013,

    GetPictureByIDiPad = 4019,

    GetFolderAlbumInfoByIDiPad = 4030,
    GetRootAlbumsiPad = 4031,

    //Scaled pcitures from Service-to-server
    GetPictureWithSizeByGuid = 4062,
    PictureWithSizeByGuid = 4063,

    //Picture segments
    GetPictureSegmentByGuid = 4064,
    PictureSegmentByGuid = 4065,

    GetThumbnailByGuid = 4066,
    ThumbnailByGuid = 4067,

    ResetServer = 4070,

    GetTileforiPhotoPhoto = 4100,
    //raw image which can be used as the tile background
    GetTileForFolderPhoto = 4110,
    //raw image which can be used as the tile background
    PhotoTile = 4120,
    //Legacy no big difference, used to return "PhotoTiles";
    //renamed to reflect the fact we no longer return a tile,
    //just the background image which is part of the tile

    Search = 4200,
    SearchResults = 4201,
    RemoteNetworkStart = 4210,
    RemoteInfoMessage = 4211,

    GetAllAlbums = 4250,
    AllAlbums = 4251,
    GetAlbumByGuid = 4254,
    AlbumyByGuid = 4255,
    GetTileForPhotoByGuid = 4256,
    TileForPhotoByGuid = 4257,
    GetAlbumKeyPhotoByGuid = 4258,
    AlbumKeyPhotoByGuid = 4259,

    GetAllAlbumsEx = 4260,
    AllAlbumsEx = 4261,
    GetAlbumByGuidEx = 4262,
    AlbumByGuidEx = 4263,

    GetAllAlbumsZip = 4264,
    AllAlbumsZip = 4265,

    VellenoHasPendingShares = 4300,

    SetVellenoPollInterval = 4350,

    DiscoverVellenoServers = 5000
  }

  public enum VellenoInterfaceType
  {
    Broker = 0x00,
    PCService = 0x01,
    PCClient = 0x02,
    WinMobileClient = 0x03,
    WinPocketClient = 0x04,
    None = 0x05,
    iPhone = 0x06,
    MacService = 0x07,
    CINQRelay = 0x08,

  }

  public enum InternetPort
  {
    UDPWAKEUP = 9,
    UDP = 30200,
    TCP = 30201
  }
}
