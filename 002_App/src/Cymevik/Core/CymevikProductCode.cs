using Newtonsoft.Json;
using ProtoBuf;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace Cymevik.Core
{
  /// <summary>
  /// Encapsulates the product of a Cymevik product code.
  /// </summary>
  public sealed partial class CymevikProductCode
  {
  }
}
