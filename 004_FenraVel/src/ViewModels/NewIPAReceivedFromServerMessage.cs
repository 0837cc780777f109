/*
 * An empty message: sending it alone signals in-process activity data from the server.
 */
namespace FenraVel.ViewModels
{
    public class NewIPAReceivedFromServerMessage
    {
    }
}
