/*
 * Carries the outcome of one HTTP call: the response body as text and an optional retry delay. A
 * new instance starts with empty content and no delay.
 */
using System;

internal sealed class HttpResult
{
    private string content;

    private TimeSpan? retryAfter;

    public HttpResult()
    {
        this.SetContent(string.Empty);
        this.SetRetryAfter(null);
    }

    public string GetContent()
    {
        return this.content;
    }

    public void SetContent(string value)
    {
        this.content = value;
    }

    public TimeSpan? GetRetryAfter()
    {
        return this.retryAfter;
    }

    public void SetRetryAfter(TimeSpan? value)
    {
        this.retryAfter = value;
    }
}
