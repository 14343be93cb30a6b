using System.Runtime.InteropServices;
using KPePautoBD;
using Xunit;

namespace KPePautoBD.Tests
{
    public class KPePautoTests
    {
        [Fact]
        public void UnaLlamadaAntesDeSetAppserverFallaComoCOMException()
        {
            KPePauto cliente = new KPePauto();
            object salida;
            string error;
            Assert.Throws<COMException>(() => cliente.ProgramLogin(new object[] { "u", "p" }, out salida, out error));
        }
    }
}
