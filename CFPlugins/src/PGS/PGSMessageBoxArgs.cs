/*
 * Event data holding one message string, fixed at construction and exposed read-only.
 */
namespace PGS {

  public class PGSMessageBoxArgs : System.EventArgs {

    string message;

    public PGSMessageBoxArgs(string Message) {
      message = Message;
    }

    public string Message {
      get { return message; }
    }
  }
}
