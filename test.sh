#!/usr/bin/env bash
# On a clean checkout of a Debian machine with the .NET SDK: installs Mono and MariaDB where they are missing,
# starts MariaDB on localhost, loads the schema, builds the program and runs the tests.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v mariadbd >/dev/null; then
  apt-get update -q
  DEBIAN_FRONTEND=noninteractive apt-get install -y -q mono-complete mariadb-server
fi
mysqladmin ping >/dev/null 2>&1 || service mariadb start
mysql -e "CREATE DATABASE IF NOT EXISTS trivia;
  CREATE USER IF NOT EXISTS 'trivia'@'localhost' IDENTIFIED BY 'trivia';
  GRANT ALL ON trivia.* TO 'trivia'@'localhost';"
mysql trivia < src/schema.sql
dotnet build src/TriviaRetriever.csproj
dotnet test tests/TriviaRetriever.Tests.csproj
