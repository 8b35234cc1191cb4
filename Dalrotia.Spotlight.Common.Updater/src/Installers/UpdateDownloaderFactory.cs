/*
 * Creates update downloaders that share one HTTP client and copy the factory's retry timeout,
 * which is 30 seconds unless changed; the timeout is read at creation time, so later changes do
 * not reach downloaders made earlier.
 */
using System;
using Dalrotia.Spotlight.Common.Updater.Network;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Updater.Installers;

[ExportEx(typeof(IUpdateDownloaderFactory))]
public class UpdateDownloaderFactory : IUpdateDownloaderFactory
{
    private readonly IHttpClient _httpClient;

    public TimeSpan RetryTimeoutSeconds { get; set; } = TimeSpan.FromSeconds(30);

    public UpdateDownloaderFactory(IHttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public IUpdateDownloader Create(string path)
    {
        return new UpdateDownloader(_httpClient, path)
        {
            RetryTimeoutSeconds = RetryTimeoutSeconds
        };
    }
}
