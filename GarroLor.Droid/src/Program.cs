using Android.OS;

namespace GarroLor.Droid
{
    /// <summary>
    /// O papel do lançador do Android: prepara a thread principal, cria a activity e roda o loop principal.
    /// Pasta de dados do app: variável de ambiente GARROLOR_DATA (padrão ~/.garrolor).
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Looper.Prepare();

            new MainActivity().PerformCreate(null);

            Looper.Loop();
        }
    }
}
