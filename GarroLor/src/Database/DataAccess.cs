/*
 * Reads and writes the app's local SQLite data: saved logins and cards, the last page name, alerts
 * and Comprovante rows. The connection comes from the global ISQLiteConnection registered with
 * DependencyService. Most methods catch any exception and report it through AppServices.SendError,
 * then return null, 0 or false. The report carries the exception type, its message, a "Database -
 * <platform>" source, a method label and the app version. SetCurrentPage and GetCurrentPage
 * rethrow after reporting. Exists returns false without reporting, and SetNewAlert shows a toast
 * instead.
 */
using GarroLor.DatabaseModels;
using GarroLor.Helper;
using GarroLor.Interfaces;
using GarroLor.Models;
using static GarroLor.Models.Acesso;
using GarroLor.Services;
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Xamarin.Forms;

namespace GarroLor.Database
{
    public class DataAccess : IDisposable
    {
        private readonly SQLite.SQLiteConnection _database;
        private bool _disposed;
        private AppServices _services;
        /// <summary>
        /// Wraps a zero pointer without owning it and is touched only by Dispose(bool).
        /// </summary>
        private SafeHandle _handle = new SafeFileHandle(IntPtr.Zero, false);
        /// <summary>
        /// Set to "iOS" or "Android". On other platforms it stays empty and error sources read
        /// "Database - ".
        /// </summary>
        private string _currentPlatform = string.Empty;

        public DataAccess()
        {
            _services = new AppServices();
            // This line is outside any try/catch, so a failure to obtain the connection reaches
            // the caller of the constructor.
            _database = DependencyService.Get<ISQLiteConnection>(DependencyFetchTarget.GlobalInstance).GetConnection();

            if (Device.RuntimePlatform == Device.iOS)
            {
                _currentPlatform = "iOS";
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                _currentPlatform = "Android";
            }
        }

        /// <summary>
        /// Returns the first Login row in table order. It returns null when the table is empty or
        /// the read fails.
        /// </summary>
        public Login GetLogin()
        {
            Login login;
            try
            {
                login = _database.Table<Login>().FirstOrDefault();
                return login;
            }
            catch (Exception ex)
            {
                _services.SendError(ex.GetType().Name, ex.Message, $"Database - {_currentPlatform}", $"GetLogin (1)", DependencyService.Get<IAppVersion>().GetVersion());
                return null;
            }
        }

        /// <summary>
        /// Needs an exact match of both card number and password as stored. No match and an error
        /// both give null.
        /// </summary>
        public Login GetLogin(string numeroCartao, string senha)
        {
            Login login;
            try
            {
                login = _database.Table<Login>().Where(x => x.Cartao == numeroCartao && x.Senha == senha).FirstOrDefault();
                return login;
            }
            catch (Exception ex)
            {
                _services.SendError(ex.GetType().Name, ex.Message, $"Database - {_currentPlatform}", $"GetLogin (2)", DependencyService.Get<IAppVersion>().GetVersion());
                return null;
            }
        }

        /// <summary>
        /// Matches on card number only. If several rows share it, FirstOrDefault picks one.
        /// </summary>
        public Login GetLogin(string numeroCartao)
        {
            Login login;
            try
            {
                login = _database.Table<Login>().Where(x => x.Cartao == numeroCartao).FirstOrDefault();
                return login;
            }
            catch (Exception ex)
            {
                _services.SendError(ex.GetType().Name, ex.Message, $"Database - {_currentPlatform}", $"GetLogin (2)", DependencyService.Get<IAppVersion>().GetVersion());
                return null;
            }
        }

        /// <summary>
        /// A failed query also yields false, so false doesn't prove the card is absent.
        /// </summary>
        public bool ExistLogin(string numeroCartao)
        {
            try
            {
                var login = _database.Table<Login>().Where(x => x.Cartao == numeroCartao).FirstOrDefault();
                return login != null;
            }
            catch (Exception ex)
            {
                _services.SendError(ex.GetType().Name, ex.Message, $"Database - {_currentPlatform}", "ExistLogin", DependencyService.Get<IAppVersion>().GetVersion());
                return false;
            }
        }

        /// <summary>
        /// Reading this list also deletes each row whose Nome, Cartao or Senha is an empty string.
        /// A null in any of those fields throws inside the loop, and the catch returns null for the
        /// whole list. Rows deleted in earlier iterations stay deleted.
        /// </summary>
        public List<Login> GetSavedLoginsList()
        {
            try
            {
                List<Login> _loginList = _database.Table<Login>().ToList();
                List<Login> _loginListAux = new List<Login>();
                for (int i = 0; i < _loginList.Count; i++)
                {
                    if (_loginList[i].Nome.Equals("") || _loginList[i].Cartao.Equals("") || _loginList[i].Senha.Equals(""))
                    {
                        _database.Delete<Login>(_loginList[i].Id);
                    }
                    else
                    {
                        _loginListAux.Add(_loginList[i]);
                    }
                }

                return _loginListAux;
            }
            catch (Exception ex)
            {
                _services.SendError(ex.GetType().Name, ex.Message, $"Database - {_currentPlatform}", $"GetSavedLoginsList", DependencyService.Get<IAppVersion>().GetVersion());
                return null;
            }
        }

        /// <summary>
        /// Builds Cartao objects from Login rows. With exactly one row, that row is mapped without
        /// the empty-field pruning. Zero rows run the else branch and give an empty list. With two
        /// or more rows, incomplete rows are deleted first.
        /// </summary>
        public List<Cartao> GetSavedCardsList()
        {
            List<Cartao> _cartaoList = new List<Cartao>();
            try
            {
                List<Login> _loginList = _database.Table<Login>().ToList();

                if (_loginList.Count == 1)
                {
                    Login login = _database.Table<Login>().FirstOrDefault();
                    // NumeroReduzido keeps the last four characters, so "1234567890123456" gives
                    // "3456". A card number shorter than four characters makes Substring throw,
                    // and the call returns null.
                    Cartao user = new Cartao()
                    {
                        Numero = login.Cartao,
                        NumeroReduzido = login.Cartao.Substring((login.Cartao.Length - 4), 4),
                        Senha = login.Senha,
                        NomeInterno = login.Nome,
                        Grupo = login.Grupo,
                        Saved = login.Saved
                    };
                    _cartaoList.Add(user);
                }
                else
                {
                    List<Login> _loginListAux = new List<Login>();
                    for (int i = 0; i < _loginList.Count; i++)
                    {
                        if (_loginList[i].Nome.Equals("") || _loginList[i].Cartao.Equals("") || _loginList[i].Senha.Equals(""))
                        {
                            _database.Delete<Login>(_loginList[i].Id);
                        }
                        else
                        {
                            _loginListAux.Add(_loginList[i]);
                        }
                    }

                    for (int i = 0; i < _loginListAux.Count; i++)
                    {
                        Login login = _loginListAux[i];
                        Cartao user = new Cartao()
                        {
                            Numero = login.Cartao,
                            NumeroReduzido = login.Cartao.Substring((login.Cartao.Length - 4), 4),
                            Senha = login.Senha,
                            NomeInterno = login.Nome,
                            Grupo = login.Grupo,
                            Saved = login.Saved
                        };
                        _cartaoList.Add(user);
                    }
                }

                return _cartaoList;
            }
            catch (Exception ex)
            {
                _services.SendError(ex.GetType().Name, ex.Message, $"Database - {_currentPlatform}", "GetSavedCardsList", DependencyService.Get<IAppVersion>().GetVersion());
                return null;
            }
        }

        /// <summary>
        /// Returns sqlite-net's count of inserted rows: 1 on success, and 0 when the insert throws.
        /// </summary>
        public int InsertLogin(Login login)
        {
            try
            {
                int result = _database.Insert(login);
                return result;
            }
            catch (Exception ex)
            {
                _services.SendError(ex.GetType().Name, ex.Message, $"Database - {_currentPlatform}", "InsertLogin", DependencyService.Get<IAppVersion>().GetVersion());
                return 0;
            }
        }

        /// <summary>
        /// Update finds the row by primary key Id. A Login whose Id matches no row changes nothing
        /// and returns 0.
        /// </summary>
        public int UpdateLogin(Login login)
        {
            try
            {
                int result = _database.Update(login);
                return result;
            }
            catch (Exception ex)
            {
                _services.SendError(ex.GetType().Name, ex.Message, $"Database - {_currentPlatform}", "UpdateLogin", DependencyService.Get<IAppVersion>().GetVersion());
                return 0;
            }
        }

        /// <summary>
        /// Removes every Login row and returns how many were deleted.
        /// </summary>
        public int DeleteLogin()
        {
            try
            {
                int result = _database.DeleteAll<Login>();
                return result;
            }
            catch (Exception ex)
            {
                _services.SendError(ex.GetType().Name, ex.Message, $"Database - {_currentPlatform}", "DeleteLogin", DependencyService.Get<IAppVersion>().GetVersion());
                return 0;
            }
        }

        /// <summary>
        /// Deletes by Id alone and ignores the other fields. Commit runs right after, and an
        /// exception from either step is reported and yields 0.
        /// </summary>
        public int DeleteLogin(Login login)
        {
            try
            {
                int result = _database.Delete<Login>(login.Id);
                _database.Commit();
                return result;
            }
            catch (Exception ex)
            {
                _services.SendError(ex.GetType().Name, ex.Message, $"Database - {_currentPlatform}", "DeleteLogin (2)", DependencyService.Get<IAppVersion>().GetVersion());
                return 0;
            }
        }

        public int GetCount()
        {
            try
            {
                int result = _database.Table<Login>().Count();
                return result;
            }
            catch (Exception ex)
            {
                _services.SendError(ex.GetType().Name, ex.Message, $"Database - {_currentPlatform}", "GetCount", DependencyService.Get<IAppVersion>().GetVersion());
                return 0;
            }
        }

        /// <summary>
        /// Same match as GetLogin(numeroCartao, senha), but exceptions are swallowed without
        /// calling SendError.
        /// </summary>
        public bool Exists(string numeroCartao, string senha)
        {
            try
            {
                var login = _database.Table<Login>().FirstOrDefault(x => x.Cartao == numeroCartao && x.Senha == senha);
                return login != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Counts rows with this exact card number. Zero means either none or a failed query.
        /// </summary>
        public int GetNumCardsByNumber(string numeroCartao)
        {
            try
            {
                int result = _database.Table<Login>().Where(x => x.Cartao == numeroCartao).Count();
                return result;
            }
            catch (Exception ex)
            {
                _services.SendError(ex.GetType().Name, ex.Message, $"Database - {_currentPlatform}", "Exists - Nome Cartao", DependencyService.Get<IAppVersion>().GetVersion());
                return 0;
            }
        }

        /// <summary>
        /// Same count, keyed on Nome instead.
        /// </summary>
        public int GetNumCardsByName(string nomeCartao)
        {
            try
            {
                int result = _database.Table<Login>().Where(x => x.Nome == nomeCartao).Count();
                return result;
            }
            catch (Exception ex)
            {
                _services.SendError(ex.GetType().Name, ex.Message, $"Database - {_currentPlatform}", "Exists - Nome Cartao", DependencyService.Get<IAppVersion>().GetVersion());
                return 0;
            }
        }

        /// <summary>
        /// Keeps CurrentPage at one row: the first existing row is overwritten, otherwise a row
        /// with Id 1 is inserted.
        /// </summary>
        public void SetCurrentPage(string page)
        {
            try
            {
                if (_database.Table<CurrentPage>().Count() > 0)
                {
                    CurrentPage cPage = _database.Table<CurrentPage>().FirstOrDefault();
                    cPage.PageViewName = page;
                    _database.Update(cPage);
                }
                else
                {
                    CurrentPage cPageCreate = new CurrentPage()
                    {
                        Id = 1,
                        PageViewName = page
                    };
                    _database.Insert(cPageCreate);
                }
            }
            catch (Exception ex)
            {
                _services.SendError(ex.GetType().Name, ex.Message, $"Database - {_currentPlatform}", "SetCurrentPage", DependencyService.Get<IAppVersion>().GetVersion());
                throw;
            }
        }

        public string GetCurrentPage()
        {
            try
            {
                // On an empty table FirstOrDefault yields null and reading PageViewName throws.
                // That error is reported and rethrown, so SetCurrentPage has to run before this is
                // first called.
                return _database.Table<CurrentPage>().FirstOrDefault().PageViewName;
            }
            catch (Exception ex)
            {
                _services.SendError(ex.GetType().Name, ex.Message, $"Database - {_currentPlatform}", "GetCurrentPage", DependencyService.Get<IAppVersion>().GetVersion());
                throw;
            }
        }

        public void SetNewAlert(string title, string message)
        {
            try
            {
                // DataAlerta takes the device's local time. On failure the caller gets no signal
                // beyond the toast.
                Alert _alerta = new Alert
                {
                    Titulo = title,
                    Mensagem = message,
                    DataAlerta = DateTime.Now
                };
                _database.Insert(_alerta);
            }
            catch (Exception ex)
            {
                _services.SendError(ex.GetType().Name, ex.Message, $"Database - {_currentPlatform}", "SetNewAlert", DependencyService.Get<IAppVersion>().GetVersion());
                Acr.UserDialogs.UserDialogs.Instance.Toast("Erro ao registrar o alerta.", null);
            }
        }

        public Comprovante GetComprovante()
        {
            try
            {
                // First Comprovante row of any card, or null when the table is empty.
                Comprovante comprovante = _database.Table<Comprovante>().FirstOrDefault();
                return comprovante;
            }
            catch (Exception ex)
            {
                _services.SendError(ex.GetType().Name, ex.Message, $"Database - {_currentPlatform}", "GetComprovante", DependencyService.Get<IAppVersion>().GetVersion());
                return null;
            }
        }

        public List<Comprovante> GetComprovantes(string cartao)
        {
            try
            {
                // Newest first by DataCadastro, for one card number only.
                List<Comprovante> comprovantes = _database.Table<Comprovante>().Where(x => x.Cartao == cartao).OrderByDescending(x => x.DataCadastro).ToList();
                return comprovantes;
            }
            catch (Exception ex)
            {
                _services.SendError(ex.GetType().Name, ex.Message, $"Database - {_currentPlatform}", "GetComprovantes", DependencyService.Get<IAppVersion>().GetVersion());
                return null;
            }
        }

        /// <summary>
        /// Keeps at most four Comprovante rows for the logged-in client's card, evicting before
        /// inserting.
        /// </summary>
        public int InsertComprovante(Comprovante comprovante)
        {
            Int32 added = 0;
            try
            {
                // The count uses Acesso.Cliente.Cartao.Numero rather than comprovante.Cartao. If
                // GetComprovantes fails it returns null, .Count throws, and the catch yields 0.
                List<Comprovante> comprovantes = GetComprovantes(Acesso.Cliente.Cartao.Numero);
                if (comprovantes.Count < 4)
                {
                    _database.Insert(comprovante);
                    added = 1;
                }
                else
                {
                    // Only the single oldest row is removed. For example, four rows dated Monday
                    // to Thursday plus a new one leave Tuesday to Thursday and the new one. The
                    // row goes before its file, so if the file delete throws, nothing is inserted
                    // and 0 is returned.
                    Comprovante comp = comprovantes.OrderBy(x => x.DataCadastro).First();
                    _database.Delete<Comprovante>(comp.Id);
                    PCLStorageHelper.DeleteFile(comp.FullFilePath);
                    _database.Insert(comprovante);
                    added = 1;
                }

                // Set whenever Insert returns without throwing; Insert's own result is not
                // checked.
                return added;
            }
            catch (Exception ex)
            {
                _services.SendError(ex.GetType().Name, ex.Message, $"Database - {_currentPlatform}", "InsertComprovante", DependencyService.Get<IAppVersion>().GetVersion());
                return 0;
            }
        }

        /// <summary>
        /// Deletes all Comprovante rows for every card. Files named in FullFilePath stay on disk,
        /// unlike during eviction in InsertComprovante.
        /// </summary>
        public int DeleteAllComprovante()
        {
            try
            {
                return _database.DeleteAll<Comprovante>();
            }
            catch (Exception ex)
            {
                _services.SendError(ex.GetType().Name, ex.Message, $"Database - {_currentPlatform}", "DeleteAllComprovante", DependencyService.Get<IAppVersion>().GetVersion());
                return 0;
            }
        }

        public int DeleteComprovante(Comprovante comprovante)
        {
            try
            {
                // Deletes the row by Id only; its file stays on disk.
                return _database.Delete<Comprovante>(comprovante.Id);
            }
            catch (Exception ex)
            {
                _services.SendError(ex.GetType().Name, ex.Message, $"Database - {_currentPlatform}", "DeleteComprovante", DependencyService.Get<IAppVersion>().GetVersion());
                return 0;
            }
        }

        /// <summary>
        /// Shows an alert with a "Fechar" button. The body is textoDeAviso, " -&gt; Exception : ",
        /// the exception message, " | Stack Trace : " and the stack trace. A null mensagemDeErro
        /// throws before anything is shown.
        /// </summary>
        protected void Alert(string titulo, Exception mensagemDeErro, string textoDeAviso)
        {
            var config = new Acr.UserDialogs.AlertConfig();
            string mensagem = string.Empty;

            mensagem = textoDeAviso + " -> " + "Exception : " + mensagemDeErro.Message + " | " +
                "Stack Trace : " + mensagemDeErro.StackTrace;

            config.SetOkText("Fechar");
            config.SetMessage(mensagem);
            config.SetTitle(titulo);
            Acr.UserDialogs.UserDialogs.Instance.Alert(config);
        }

        public bool TableExists(string tableName)
        {
            try
            {
                // The name is a bound parameter. ExecuteScalar yields null when no sqlite_master
                // row matches, which maps to false.
                string sql = "SELECT name FROM sqlite_master WHERE type='table' AND name=?";
                var test = _database.CreateCommand(sql, tableName).ExecuteScalar<string>();
                return test != null;
            }
            catch (Exception ex)
            {
                _services.SendError(ex.GetType().Name, ex.Message, $"Database - {_currentPlatform}", "TableExists", DependencyService.Get<IAppVersion>().GetVersion());
                return false;
            }
        }

        /// <summary>
        /// _disposed makes repeated calls harmless. Only _handle is released, and _database is left
        /// open.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (this._disposed)
            {
                return;
            }
            if (disposing)
            {
                this._handle.Dispose();
            }
            this._disposed = true;
        }
    }
}
