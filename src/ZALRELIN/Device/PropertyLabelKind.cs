namespace ZALRELIN.Device
{
    public enum PropertyLabelKind
    {
        [System.Reflection.Obfuscation]
        None = 0,
        [System.Reflection.Obfuscation]
        Preset = 1,
        [System.Reflection.Obfuscation]
        User = 2,
        /// <summary>
        /// All is 3, Preset and User combined, even though the enum is not marked Flags.
        /// </summary>
        All = Preset | User,
        /// <summary>
        /// Standard is another name of Preset: a built-in label, as opposed to a custom one.
        /// </summary>
        [System.Reflection.Obfuscation]
        Standard = Preset,
    }
}
