namespace ZALRELIN.Device
{
    /// <summary>
    /// What photo folders and favourite albums share: a titled folder with a kind.
    /// </summary>
    public interface IPhotoAlbum : IBaseFolder, IRenamableTitledObject, ITitledObject
    {
    }
}
