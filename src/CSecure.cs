/*
 * Provides one static method that returns a fixed user key string.
 */
using System.Security.Cryptography;

public class CSecure {
    public static string getUserKey()
    {
        return "USER_KEY_PLACEHOLDER";
    }
}
