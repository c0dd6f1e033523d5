/*
 * Enums naming the distribution platforms and the game's languages.
 */
namespace GCore
{
    public enum Platform { XiaoMi, TianKun, Tencent, Qihoo, Baidu, Sohu }

    public enum Language { SimplifiedChinese, Chinese, English }
}
