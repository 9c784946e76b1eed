/*
 * Progress payload with a message and a current/total position. Deriving from MarshalByRefObject
 * lets instances be referenced across application domain boundaries.
 */
using System;

namespace SyvoVex.Services
{
  [Serializable]
  public class ProcessingEventArgs : MarshalByRefObject
  {
    public string Message { get; }
    public int Total { get; }
    public int Current { get; }
    public bool Immediate { get; }

    // Constructors
    public ProcessingEventArgs(string info)
    {
      Message = info;
    }
    public ProcessingEventArgs(string info, int current, int total, bool immediate = false)
    {

      Message = info;
      Current = current;
      Total = total;
      Immediate = immediate;
    }
  }
}
