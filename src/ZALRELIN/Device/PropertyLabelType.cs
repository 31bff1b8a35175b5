/*
 * Flag set naming the kinds of contact fields a label belongs to. One value can name several
 * kinds, and All selects every kind.
 */
using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Bits run from 0x1 to 0x8000. Bit 0x10 goes to CustomPhonetic further down, which is why
    /// Address jumps to 0x20 after Im at 0x8.
    /// </summary>
    [Flags]
    public enum PropertyLabelType
    {
        [System.Reflection.Obfuscation]
        None = 0x00000000,
        [System.Reflection.Obfuscation]
        Custom = 0x00000001,
        [System.Reflection.Obfuscation]
        Number = 0x0000002,
        [System.Reflection.Obfuscation]
        Email = 0x00000004,
        [System.Reflection.Obfuscation]
        Im = 0x00000008,
        [System.Reflection.Obfuscation]
        Address = 0x0000020,
        [System.Reflection.Obfuscation]
        Organization = 0x0000040,
        [System.Reflection.Obfuscation]
        SipAddress = 0x0000080,
        [System.Reflection.Obfuscation]
        WebSites = 0x00000100,
        [System.Reflection.Obfuscation]
        IMProviders = 0x00000200,
        [System.Reflection.Obfuscation]
        Dates = 0x00000400,
        [System.Reflection.Obfuscation]
        NickName = 0x00000800,
        [System.Reflection.Obfuscation]
        Note = 0x00001000,
        [System.Reflection.Obfuscation]
        InternetCall = 0x00002000,
        [System.Reflection.Obfuscation]
        Groups = 0x00004000,
        [System.Reflection.Obfuscation]
        RelatedName = 0x00008000,
        /// <summary>
        /// SocialProfile shares RelatedName's bit 0x8000, so a mask for one also matches fields of
        /// the other.
        /// </summary>
        [System.Reflection.Obfuscation]
        SocialProfile = RelatedName,
        /// <summary>
        /// All sets every one of the low sixteen bits. It covers each declared label, CustomPhonetic
        /// (0x10) included.
        /// </summary>
        [System.Reflection.Obfuscation]
        All = 0xFFFF,
        [System.Reflection.Obfuscation]
        CustomPhonetic = 0x00000010,

        /// <summary>
        /// Other builds' names of the labels above.
        /// </summary>
        [System.Reflection.Obfuscation]
        Phone = Number,
        /// <summary>
        /// Phone, IM, Sip, Url and Date equal Number, Im, SipAddress, WebSites and Dates. A switch
        /// may therefore list only one name of each pair as a case.
        /// </summary>
        [System.Reflection.Obfuscation]
        IM = Im,
        [System.Reflection.Obfuscation]
        Sip = SipAddress,
        [System.Reflection.Obfuscation]
        Url = WebSites,
        [System.Reflection.Obfuscation]
        Date = Dates,
    }
}
