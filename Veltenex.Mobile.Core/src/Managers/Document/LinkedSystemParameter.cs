/*
 * Describes one sublink change: the Doclink to act on, and the system to link to, or null to
 * unlink.
 */
using System;

namespace Veltenex.Mobile.Core.Managers.Document
{
  public class LinkedSystemParameter
  {
    public Guid Doclink { get; set; }

    public Guid? SystemId { get; set; }
  }
}
