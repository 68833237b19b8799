/*
 * Keeps one process name in a static field shared by the whole program, empty until set.
 */
namespace AutoUpdate
{
  internal class AutoProcess
  {
    private static string m_process = "";

    public static string _ProcessName
    {
      get
      {
        return AutoProcess.m_process;
      }
      set
      {
        AutoProcess.m_process = value;
      }
    }
  }
}
