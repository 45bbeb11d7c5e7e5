/*
 * Picks the entries class that matches a directory name and returns the list of ConfigInfo it
 * builds from the given JSON string. Each matching case passes the JSON on unchanged, and the
 * result is returned as is.
 */
using System.Collections.Generic;

namespace 设备查找工具
{
    /// <summary>
    /// 根据作用域获取相应的list
    /// </summary>
    public class GetConfigInfo
    {
        /// <summary>
        /// 根据目录名称获取列表
        /// </summary>
        /// <param name="dirName"></param>
        /// <returns></returns>
        public static List<ConfigInfo> GetConfigByDirName(string dirName, string josnStr)
        {
            // Starts as null, so any case that does not assign it returns null.
            List<ConfigInfo> lConfigInfo = null;
            // Matches the exact, case-sensitive string, so "vcaserver" falls to the default
            // branch.
            switch (dirName)
            {
                case "VCAServer":
                    lConfigInfo = VCAServerEntries.GetVCAServerAllConfigInfo(josnStr);
                    break;
                case "exchange":
                    lConfigInfo = ExChangeEntries.GetExChangeAllConfigInfo(josnStr);
                    break;
                case "extendone":
                    lConfigInfo = ExtendOneEntries.GetExtendOneAllConfigInfo(josnStr);
                    break;
                // "MvsIP" and "QueueTester" are recognised but build no list, so the caller gets
                // null just as for an unknown name.
                case "MvsIP":
                    break;
                case "QueueTester":
                    break;
                case "RulesManager":
                    lConfigInfo = RulesManagerEntries.GetRulesManagerAllConfigInfo(josnStr);
                    break;
                case "SUA":
                    lConfigInfo = SUAEntries.GetSUAAllConfigInfo(josnStr);
                    break;
                case "VCAPlayer":
                    lConfigInfo = VCAPlayerEntries.GetVCAPlayerAllConfigInfo(josnStr);
                    break;
                case "VCAViewer":
                    lConfigInfo = VCAViewerEntries.GetVCAViewerAllConfigInfo(josnStr);
                    break;
                case "VideoSource":
                    lConfigInfo = VideoSourceEntries.GetVideoSourceAllConfigInfo(josnStr);
                    break;
                case "VideoSource2":
                    lConfigInfo = VideoSource2Entries.GetVideoSource2AllConfigInfo(josnStr);
                    break;
                // Any unrecognised directory name returns null, so callers must check for null
                // before using the list.
                default:
                    return null;
            }
            return lConfigInfo;
        }
    }
}
