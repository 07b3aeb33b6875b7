/*
 * Declares an empty PTSocket class with no fields or methods.
 */
using System.Net.Sockets;

public class PTSocket
{    
}
