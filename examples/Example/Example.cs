// Example of a caller's part: does with KNmSsgho what an older desktop module does through COM.
// Example.exe HOST PORT USER PASSWORD [ITEM...]
using System;
using System.Linq;
using KNmSsghoBD;

namespace Example
{
    public static class Programa
    {
        public static void Main(string[] args)
        {
            KNmSsgho servidor = new KNmSsgho();
            servidor.Set_Appserver(args[0], args[1]);

            object datos;
            string error;
            int resultado = servidor.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
            Console.WriteLine("ProgramLogin: " + resultado + " [" + error + "] " + Texto(datos));

            // 0 with no error text is an accepted login; 0 with a text is a dropped connection.
            if (resultado == 0 && string.IsNullOrEmpty(error))
            {
                Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
                resultado = servidor.EjecutarSQL(args.Skip(4).ToArray<object>(), out datos, out error);
                Console.WriteLine("EjecutarSQL: " + resultado + " [" + error + "] " + Texto(datos));
            }
            servidor.Dispose();
        }

        static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "{" + string.Join(", ", arreglo) + "}";
        }
    }
}
