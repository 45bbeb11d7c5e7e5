namespace MSG_Model {
  using System.Xml.Serialization;
  
  
  [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  public class VideoManagement {
    
    private string actionField;
    
    private string feedNumberField;
    
    private VideoManagementCameraInfo[] cameraInfoField;
    
    [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string Action {
      get {
        return this.actionField;
      }
      set {
        this.actionField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string FeedNumber {
      get {
        return this.feedNumberField;
      }
      set {
        this.feedNumberField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("CameraInfo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public VideoManagementCameraInfo[] CameraInfo {
      get {
        return this.cameraInfoField;
      }
      set {
        this.cameraInfoField = value;
      }
    }
  }
  
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  public class VideoManagementCameraInfo {
    
    private string ipField;
    
    private string portField;
    
    private string userNameField;
    
    private string passwordField;
    
    private string cameraIDField;
    
    private string streamTypeField;
    
    private string taskIDField;
    
    private string videoTypeField;
    
    private string recordStartTimeField;
    
    private string recordStopTimeField;
    
    private string extParamField;
    
    [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string IP {
      get {
        return this.ipField;
      }
      set {
        this.ipField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string Port {
      get {
        return this.portField;
      }
      set {
        this.portField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string UserName {
      get {
        return this.userNameField;
      }
      set {
        this.userNameField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string Password {
      get {
        return this.passwordField;
      }
      set {
        this.passwordField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string CameraID {
      get {
        return this.cameraIDField;
      }
      set {
        this.cameraIDField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string StreamType {
      get {
        return this.streamTypeField;
      }
      set {
        this.streamTypeField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string TaskID {
      get {
        return this.taskIDField;
      }
      set {
        this.taskIDField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string VideoType {
      get {
        return this.videoTypeField;
      }
      set {
        this.videoTypeField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string RecordStartTime {
      get {
        return this.recordStartTimeField;
      }
      set {
        this.recordStartTimeField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string RecordStopTime {
      get {
        return this.recordStopTimeField;
      }
      set {
        this.recordStopTimeField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string ExtParam {
      get {
        return this.extParamField;
      }
      set {
        this.extParamField = value;
      }
    }
  }
  
  [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  public class NewDataSet {
    
    private VideoManagement[] itemsField;
    
    [System.Xml.Serialization.XmlElementAttribute("VideoManagement")]
    public VideoManagement[] Items {
      get {
        return this.itemsField;
      }
      set {
        this.itemsField = value;
      }
    }
  }
}
