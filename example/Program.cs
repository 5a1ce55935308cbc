/*
 * Runs one Unsubscribe method, chosen by the first command-line argument, with the remaining
 * arguments passed through as strings, and prints the result.
 */
using System;
using UnsubscribeInfoLib;

namespace Example
{
    class Program
    {
        // 呼叫Unsubscribe的一個方法，印出其回傳值
        static void Main(string[] args)
        {
            Unsubscribe unss = new Unsubscribe();
            // With no arguments the command name is empty, so it matches no branch and the usage
            // line is printed.
            string strCall = args.Length > 0 ? args[0] : "";

            // Each branch needs an exact argument count, so extra or missing arguments also fall
            // through to usage.
            if (strCall == "IsGoodId" && args.Length == 2)
                Console.WriteLine(unss.IsGoodId(args[1]));
            else if (strCall == "GetCount" && args.Length == 2)
                Console.WriteLine(unss.GetCount(args[1]));
            else if (strCall == "GetAll" && args.Length == 2)
                Console.WriteLine(unss.GetAll(args[1]));
            else if (strCall == "GetInfo" && args.Length == 4)
                Console.WriteLine(unss.GetInfo(args[1], args[2], args[3]));
            else
                Console.WriteLine("usage: IsGoodId <id> | GetCount <service> | GetAll <service> | GetInfo <service> <start> <end>");
        }
    }
}
