// The example host: does the page's part (it creates a MyActiveX class as the page creates its ActiveX object, or as
// the Windows service creates ConexionHUB) and calls what the command line names, printing what each call returns.
//   Host.exe CLASS [constructor arguments] { Field=value | Method [arguments] | - }
// A Method takes as many following words as it has parameters ("null" for a null object); a returned image takes one
// more word, the PNG file to save it in; "-" waits until standard input closes.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;

static class Program
{
    static int Main(string[] args)
    {
        Assembly library = typeof(MyActiveX.Ticket).Assembly;
        Type type = library.GetType(args[0]) ?? library.GetType("MyActiveX." + args[0]);
        ConstructorInfo constructor = type.GetConstructors().OrderBy(c => c.GetParameters().Length).First();
        int next = 1 + constructor.GetParameters().Length;
        object target = constructor.Invoke(Arguments(constructor.GetParameters(), args, 1));
        while (next < args.Length)
        {
            string word = args[next++];
            FieldInfo field = word.Contains("=") ? type.GetField(word.Substring(0, word.IndexOf('='))) : null;
            if (word == "-")
                Console.In.ReadToEnd();
            else if (field != null)
                field.SetValue(target, Convert.ChangeType(word.Substring(word.IndexOf('=') + 1), field.FieldType));
            else
            {
                MethodInfo method = type.GetMethods().First(m => m.Name == word && next + m.GetParameters().Length <= args.Length);
                object result = method.Invoke(method.IsStatic ? null : target, Arguments(method.GetParameters(), args, next));
                next += method.GetParameters().Length;
                if (result is Image image)
                {
                    image.Save(args[next], ImageFormat.Png);
                    Console.WriteLine(word + ": " + args[next++]);
                }
                else if (method.ReturnType != typeof(void))
                    Console.WriteLine(word + ": " + result);
                else
                    Console.WriteLine(word + ": done");
            }
        }
        return 0;
    }

    static object[] Arguments(ParameterInfo[] parameters, string[] args, int start)
    {
        return parameters.Select((p, i) => args[start + i] == "null" && p.ParameterType != typeof(string) ? null
            : Convert.ChangeType(args[start + i], p.ParameterType)).ToArray();
    }
}
