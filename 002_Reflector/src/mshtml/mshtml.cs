#pragma warning disable 1591


namespace mshtml {
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// The IHTMLDocument2 interface provides access to some properties and methods of the DHTML Document Object.
    /// </summary>
    [ComImport()]
    [Guid("332C4425-26CB-11D0-B483-00C04FD90119")]
    [TypeIdentifier()]
    public interface IHTMLDocument2 : IHTMLDocument {
        
        /// <summary>
        /// Retrieves the body object of the document.
        /// </summary>
        IHTMLElement body {
            // The dispatch id and the interface GUID must match the COM definitions exactly. Calls
            // are resolved by these numbers, not by member names.
            [DispId(1004)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
    
    /// <summary>
    /// The IHTMLDocument interface is the base of IHTMLDocument2.
    /// </summary>
    [ComImport()]
    [Guid("626FC520-A41E-11CF-A731-00A0C9082637")]
    [TypeIdentifier()]
    public interface IHTMLDocument {
    }
    
    /// <summary>
    /// The IHTMLElement interface represents objects that are based on the HTMLElement object.
    /// </summary>
    [ComImport()]
    [Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B")]
    [TypeIdentifier()]
    public interface IHTMLElement {
        
        /// <summary>
        /// Retrieves an IHTMLStyle reference that provides access to the cascading style sheet (CSS)
        /// style properties attributed to this element by the style object.
        /// </summary>
        IHTMLStyle style {
            // Negative dispatch ids are valid and must be kept exactly as listed.
            [DispId(-2147418038)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
    
    /// <summary>
    /// Provides methods and properties for manipulating the appearance and style of the associated object.
    /// </summary>
    [ComImport()]
    [Guid("3050F25E-98B5-11CF-BB82-00AA00BDCE0B")]
    [TypeIdentifier()]
    public interface IHTMLStyle {
        
        /// <summary>
        /// Sets or retrieves the desired behavior for the content, where the content exceeds the
        /// height or width of the object primary box, without either specifying a clipped region
        /// or changing the size of the object.
        /// </summary>
        string overflow {
            // Getter and setter share one dispatch id because they read and write the same
            // property. The string crosses as a BSTR in both directions.
            [DispId(-2147413102)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(-2147413102)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }
    
    /// <summary>
    /// Fires the event as the user releases a mouse button while the pointer is on the anchor.
    /// </summary>
    [TypeIdentifier("3050f1c5-98b5-11cf-bb82-00aa00bdce0b", "mshtml.HTMLAnchorEvents_onclickEventHandler")]
    public delegate bool HTMLAnchorEvents_onclickEventHandler();
}
#pragma warning restore 1591
