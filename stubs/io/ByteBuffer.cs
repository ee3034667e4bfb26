// Stand-in for the io.ByteBuffer type that Statute.cs names as a property type; nothing calls a member of it.
namespace io
{
    public class ByteBuffer
    {
    }
}
