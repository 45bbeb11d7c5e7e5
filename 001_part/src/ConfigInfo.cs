using System.Collections.Generic;

namespace 设备查找工具
{
    /// <summary>
    /// 配置信息
    /// </summary>
    public  class ConfigInfo
    {
        /// <summary>
        /// 参数名称
        /// </summary>
        public string Name;
        /// <summary>
        /// 中文名
        /// </summary>
        public string ChineseName;
        /// <summary>
        /// 值
        /// </summary>
        public string Value;
        /// <summary>
        /// 描述
        /// </summary>
        public string Description;

        /// <summary>
        /// 验证类型列表
        /// </summary>
        public List<VerificationType> VerificationTypeList;
    }
}
