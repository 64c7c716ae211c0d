namespace Dradarel.Droid.n34_203_200_121 {
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XamarinStudio", "7.2.2.11")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="LoginMethod", Namespace="http://dradarel.com/")]
    public enum LoginMethod {
        
        /// <remarks/>
        UsernamePassword,
        
        /// <remarks/>
        Saml,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XamarinStudio", "7.2.2.11")]
    public delegate void LoginCompletedEventHandler(object sender, LoginCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XamarinStudio", "7.2.2.11")]
    public delegate void SearchCompletedEventHandler(object sender, SearchCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XamarinStudio", "7.2.2.11")]
    public delegate void GetLoginInfoCompletedEventHandler(object sender, GetLoginInfoCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XamarinStudio", "7.2.2.11")]
    public delegate void LogInUsingSamlCompletedEventHandler(object sender, LogInUsingSamlCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XamarinStudio", "7.2.2.11")]
    public delegate void GetMessageDetailsCompletedEventHandler(object sender, GetMessageDetailsCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XamarinStudio", "7.2.2.11")]
    public delegate void RetrieveMessageCompletedEventHandler(object sender, RetrieveMessageCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XamarinStudio", "7.2.2.11")]
    public delegate void GetMessageBodyCompletedEventHandler(object sender, GetMessageBodyCompletedEventArgs e);
}
