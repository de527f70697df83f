namespace Communicator2
{
  /// <summary>
  /// FootpedalListener is a dumb wrapper around the DradeRo.IEvents.footpedalButtonStateChanged methods.
  /// Actually as far as I can tell you can't register for these events via IEvents.  Instead you have to register
  /// for them directly with AnyModalFootpedal; and those are not static events; they are instance events
  /// that operate on an AnyModalFootpedal instance.
  /// </summary>
  public interface FootpedalListener
  {
    /// <summary>
    /// Each flag gives the current state of one pedal button, so several may be true at once.
    /// </summary>
    void footpedalButtonStateChanged(bool rewindPressed, bool playPressed, bool forwardPressed);
  }
}
