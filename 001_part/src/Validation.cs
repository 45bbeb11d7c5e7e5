namespace 设备查找工具 {
  /// <summary>
  /// Unnumbered members take values from zero in declared order, so reordering them changes any
  /// stored or cast integer.
  /// </summary>
  public enum VerificationType {
    VerifyIP,
    VerifyDomainName,
    VerifyURL,
    VerifyIPOrDomainName,
    VerifyDatabaseConnection,
    VerifyDiskExists,
    VerifyPath,
    VerifyEmailUrl,
    VerifyFile,
    VerifyBool,
    VerifyInt,
    VerifyDouble,
    VerifyYesOrNo,
    VerifyPhone,
    IsNull,
    IsNotNull,
    NotVerified,
  }

  /// <summary>
  /// Also numbered from zero: Null is 0, the default of an unset variable, and Correct is 9.
  /// </summary>
  public enum ValidationResults {
    Null,
    DiskNotExist,
    NotInt,
    PathNotExist,
    FileNotExist,
    NotYesOrNo,
    DatabaseConnectionFailed,
    IPNotExist,
    Other,
    Correct
  }
}
