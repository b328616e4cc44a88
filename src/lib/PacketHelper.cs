/// <summary>
/// Builds outgoing packets in the shared static buffer tmp and returns how many leading bytes to
/// send. Each packet starts with a four-letter ASCII tag and a length byte equal to the returned
/// total, followed by zero-terminated ASCII strings. Every call overwrites tmp, so the bytes must
/// be sent before the next packet is built.
/// </summary>
internal class PacketHelper
{
    public static byte[] tmp = new byte[8192];

    /// <summary>
    /// Filters longer than 128 characters are cut. For example, "abc" gives the tag, 9, 'a', 'b',
    /// 'c', 0 and returns 9.
    /// </summary>
    public static int constructPacketGetRooms(string filter)
    {
        if (filter.Length > 128)
        {
            filter = filter.Substring(0, 128);
        }

        tmp[0] = (byte)'G';
        tmp[1] = (byte)'T';
        tmp[2] = (byte)'R';
        tmp[3] = (byte)'S';
        tmp[4] = (byte)(filter.Length + 6);

        var tmp2 = System.Text.Encoding.ASCII.GetBytes(filter);

        for (var i = 0; i < tmp2.Length; i++)
        {
            tmp[5 + i] = tmp2[i];
        }

        tmp[5 + tmp2.Length] = 0;

        return 5 + tmp2.Length + 1;
    }

    public static int constructPacketGetMapData(string pass)
    {
        if (pass.Length > 128)
        {
            pass = pass.Substring(0, 128);
        }

        tmp[0] = (byte)'G';
        tmp[1] = (byte)'T';
        tmp[2] = (byte)'M';
        tmp[3] = (byte)'P';
        // Three zero bytes follow the length byte, so the password starts at offset 8 and the
        // total is its length + 9.
        tmp[4] = (byte)(pass.Length + 6 + 3);
        tmp[5] = 0;
        tmp[6] = 0;
        tmp[7] = 0;

        var tmp2 = System.Text.Encoding.ASCII.GetBytes(pass);

        for (var i = 0; i < tmp2.Length; i++)
        {
            tmp[8 + i] = tmp2[i];
        }

        tmp[8 + tmp2.Length] = 0;

        return 8 + tmp2.Length + 1;
    }

    /// <summary>
    /// The layout is tag, length, name, 0, pass, 0. For example, names "ab" and "c" give 5 + 3 + 2
    /// = 10 bytes, matching name.Length + 7 + pass.Length.
    /// </summary>
    public static int constructPacketCreateRoom(string name, string pass)
    {
        tmp[0] = (byte)'C';
        tmp[1] = (byte)'T';
        tmp[2] = (byte)'R';
        tmp[3] = (byte)'M';

        // Length
        tmp[4] = (byte)(name.Length + 7 + pass.Length);

        var tmp2 = System.Text.Encoding.ASCII.GetBytes(name);

        for (var i = 0; i < tmp2.Length; i++)
        {
            tmp[5 + i] = tmp2[i];
        }

        tmp[5 + tmp2.Length] = 0;

        var tmpLocation = 5 + tmp2.Length + 1;
        var tmp3 = System.Text.Encoding.ASCII.GetBytes(pass);

        for (var i = 0; i < tmp3.Length; i++)
        {
            tmp[tmpLocation + i] = tmp3[i];
        }

        tmp[tmpLocation + tmp3.Length] = 0;

        return tmpLocation + tmp3.Length + 1;
    }

    /// <summary>
    /// Same layout as constructPacketCreateRoom, with a different tag.
    /// </summary>
    public static int constructPacketJoinRoom(string name, string pass)
    {
        tmp[0] = (byte)'J';
        tmp[1] = (byte)'T';
        tmp[2] = (byte)'R';
        tmp[3] = (byte)'M';

        tmp[4] = (byte)(name.Length + 7 + pass.Length);

        var tmp2 = System.Text.Encoding.ASCII.GetBytes(name);

        for (var i = 0; i < tmp2.Length; i++)
        {
            tmp[5 + i] = tmp2[i];
        }

        tmp[5 + tmp2.Length] = 0;

        var tmpLocation = 5 + tmp2.Length + 1;
        var tmp3 = System.Text.Encoding.ASCII.GetBytes(pass);

        for (var i = 0; i < tmp3.Length; i++)
        {
            tmp[tmpLocation + i] = tmp3[i];
        }

        tmp[tmpLocation + tmp3.Length] = 0;

        return tmpLocation + tmp3.Length + 1;
    }

}
