namespace 设备查找工具
{
    /// <summary>
    /// VCAServer验证
    /// </summary>
    public class VerificationVCAServer
    {
      
    }
}
