/* Stand-in for wininet.dll away from Windows: there is no WinINet cache here to tell that the
   proxy settings changed, so InternetSetOption only answers success. */
int InternetSetOption(void *hInternet, int dwOption, void *lpBuffer, int dwBufferLength)
{
    return 1;
}
