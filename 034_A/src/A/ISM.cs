/*
 * Holds one shared static IEngineDirectoryConsumer reference, which is null until assigned.
 */
namespace A {
  internal sealed class ISM {
    internal static IEngineDirectoryConsumer I;
  }
}
