/*
 * Declares a lifecycle contract: Start and kill return int, end returns nothing.
 */
using Microsoft.Win32;


namespace MyThread
{
    public interface IMateThread
    {
        int Start();

        void end();

        int kill();
      
    }

}
