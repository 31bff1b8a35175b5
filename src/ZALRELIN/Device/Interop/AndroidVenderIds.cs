namespace ZALRELIN.Device.Interop
{
    /// <summary>
    /// USB vendor ids of makers of Android phones, by maker name.
    /// </summary>
    public enum AndroidVenderIds
    {
        Acer = 0x0502,
        Asus = 0x0B05,
        Dell = 0x413C,
        Fujitsu = 0x04C5,
        Google = 0x18D1,
        HTC = 0x0BB4,
        Huawei = 0x12D1,
        Kyocera = 0x0482,
        Lenovo = 0x17EF,
        LG = 0x1004,
        Meizu = 0x2A45,
        Motorola = 0x22B8,
        MTK = 0x0E8D,
        Nvidia = 0x0955,
        OnePlus = 0x2A70,
        Oppo = 0x22D9,
        Pantech = 0x10A9,
        Qualcomm = 0x05C6,
        Samsung = 0x04E8,
        Sharp = 0x04DD,
        Sony = 0x0FCE,
        Toshiba = 0x0930,
        Vivo = 0x2D95,
        Xiaomi = 0x2717,
        ZTE = 0x19D2
    }
}
