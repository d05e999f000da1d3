using System;

namespace Obvivia.ConnectorCommon
{
  /// <summary>
  /// Interface for progress events
  /// </summary>
  public interface IProgressSink
  {
    /// <summary>
    /// Progress percentage
    /// </summary>
    float Percent { get; set; }
    /// <summary>
    /// Cancel operations
    /// </summary>
    bool Cancel { get; set; }
  }

}
