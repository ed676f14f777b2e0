/*
 * Stand-in for mshtml, the interop assembly of Internet Explorer's DOM, which Main casts the
 * WebBrowser's DOM objects to. The browser engine is a host program and is not rebuilt here:
 * these are only the members Main calls, as interfaces that the engine's DOM objects fill.
 * Under Mono the WebBrowser has no engine, its Document stays null and nothing implements them.
 */
namespace mshtml
{
    public interface HTMLDocument
    {
        object getElementById(string id);
    }

    public interface IHTMLDOMNode
    {
        IHTMLDOMNode parentNode { get; }

        IHTMLDOMNode removeChild(IHTMLDOMNode oldChild);
    }

    public interface HTMLInputElement
    {
        bool @checked { get; set; }
    }
}
