namespace SelnoRa
{
    /// <summary>
    /// 瀏覽器的組合 : 1 = IE, 2 = Chrome, 4 = Firefox, 其他為相加的結果
    /// </summary>
    internal enum Enum_BrowserName
    {
        IE = 1,
        Chrome = 2,
        IE_Chrome = 3,
        Firefox = 4,
        IE_Firefox = 5,
        Chrome_Firefox = 6,
        All_Browser = 7
    }
}
